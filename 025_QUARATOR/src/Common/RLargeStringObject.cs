/*
 * Holds a large text value for the RObject framework and ships it in data contracts as numbered
 * chunks. RLargeStringObjectChunk is one numbered piece. RLargeStringObject exposes the text
 * through Value and through a computed private list of pieces of at most 32000 characters. Loading
 * queries table I23 by ID, saving picks the insert or update service call and takes the id back,
 * and deleting runs the delete service call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using QUARATOR.Common.Internal.Service;

namespace QUARATOR.Common
{
	/// <summary>
	/// Кусок LOB
	/// </summary>
	[DataContract]
	public class RLargeStringObjectChunk
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="chunkNumber"></param>
		/// <param name="chunkValue"></param>
		public RLargeStringObjectChunk(int chunkNumber, string chunkValue)
		{
			ChunkNumber = chunkNumber;
			ChunkValue = chunkValue;
		}

		/// <summary>
		/// Private members are serialized as well, since they carry DataMember.
		/// </summary>
		[DataMember]
		private int ChunkNumber { get; set; }
		[DataMember]
		private string ChunkValue { get; set; }
	}

	/// <summary>
	/// LOB
	/// </summary>
	[RSavedProcedure("XXX.XXX", ThisOnly=true)]
	[DataContract]
	public class RLargeStringObject : RObject
    {
		private const int PartLength = 32000;

		private string m_sValue;

        /// <summary>
        /// Переопределение инициализации
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Starts Value as empty because the setter refuses null, so Value is non-null from
            // initialization on.
            this.Value = string.Empty;
        }

        /// <summary>
        /// Значение LOB
        /// </summary>
        [RSavedProperty("I23CLOB")]
        public string Value
        {
            get
            {
                this.CheckLoad();
                return this.m_sValue;
            }

            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }

                this.m_sValue = value;
                this.NotifyPropertyChanged(() => this.Value);
            }
        }

		/// <summary>
		/// Куски
		/// </summary>
		[DataMember]
		private List<RLargeStringObjectChunk> ChunkedValue
		{
			get
			{
				List<RLargeStringObjectChunk> chunks = new List<RLargeStringObjectChunk>();

				int totalLength = Value.Length;

				int number = 0;
				int partLength = PartLength;
				// Pieces are cut from the start and rebuilt on every read. For example, 70000
				// characters give pieces of 32000, 32000 and 6000, numbered 0 to 2, and empty text
				// gives an empty list.
				for (int offset = 0; offset < totalLength; offset += partLength)
				{
					if (offset + partLength > totalLength)
						partLength = totalLength - offset;
					chunks.Add(new RLargeStringObjectChunk(number, 
						Value.Substring(offset, partLength)));
					number++;
				}
				return chunks;
			}
		}

        #region  R_RObject Overrides


        protected override void VirtLoad(IRSaveProvider provider)
        {
			string sql = @"select I23STRF, I23CLOB from I23 where I23STRF = :nSTRF";

			RBaseCommand cmd = new RBaseCommand(sql);
			cmd.Parameters.Add("nSTRF", ID);

			using (IDataReader dr = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
			{
				// With no matching row nothing is loaded, and no exception is raised here.
				if (dr.Read())
				{
					Load(dr);
				}
			}
		}


        protected override void VirtLoad(IDataRecord reader)
        {
            this.ID = Convert.ToDecimal(reader["I23STRF"]);
			// Convert.ToString turns a database null into an empty string, so the setter's null
			// check is not hit.
			this.Value = Convert.ToString(reader["I23CLOB"]);

			if (this.IsEditMode)
			{
                SavedPropColl.SetDinProp(this);
			}
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
			new RXLOBDeleteService() {LargeObjectID=this.ID}.Execute(pConnection);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Nothing is sent unless the object is new or changed. The id is passed in and read
            // back on both paths because p_STRF is InputOutput, so a new object takes its id from
            // the call.
            if (this.New || this.Changed)
            {
                RXLOBInsertService service;
                if (this.New)
                {
                    service = new RXLOBInsertService();
                }
                else
                {
                    service = new RXLOBUpdateService();
                }

                service.LargeObjectID = this.ID;
                service.Value = this.Value;
                service.Execute(pConnection);

                this.ID = service.LargeObjectID;
            }
        }
        #endregion
    }
}
