using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	/// Сообщение о приостановлении операций с денежными средствами или иным имуществом
	/// </summary>
	public class ROesFreezeAssets : ROesBase, IOesFreezeAssets
	{
		#region Constructors

		/// <summary>
		/// <see cref="ROesFreezeAssets"/>
		/// </summary>
		public ROesFreezeAssets()
		{
			// Each message type has its own version; this one is fixed for asset freezes.
			Version = _sVersion;
		}

		/// <summary>
		/// <see cref="ROesFreezeAssets"/>
		/// <param name="bNew"></param>
		/// </summary>
		public ROesFreezeAssets(bool bNew) : base(bNew)
		{
			Version = _sVersion;
		}


		#endregion

		#region Properties
		private RFreezeAssetsInfo m_FreezeAssetsInfo;

		public RFreezeAssetsInfo FreezeAssetsInfo
		{
			get
			{
				// Not locked, unlike the suspect operation details; the first read loads from the
				// database.
				if (m_FreezeAssetsInfo == null)
				{
					m_FreezeAssetsInfo = new RFreezeAssetsInfo(this);
					m_FreezeAssetsInfo.Load();
				}
				return m_FreezeAssetsInfo;
			}
			set
			{
				m_FreezeAssetsInfo = value;
			}
		}


        /// <summary>
        /// Обозначение заказчика/плательщика
        /// </summary>
        public IOesMemberBase ClientInfo
        {
            get
            {
			    if (Members.Count <= 0)
				    return null;
			    return Members[0];
            }

            set
            {
                // Unlike the reject messages, a replaced client is overwritten in place, not
                // marked deleted, so the old member is never saved as deleted.
                if (Members.Count == 0)
                    Members.Add(value);
                else
				    Members[0] = value;
            }
        }

        public override bool NeedToSave
        {
            get
            {
                if (base.NeedToSave)
                    return true;
                // Reading FreezeAssetsInfo here may load the details.
                if (FreezeAssetsInfo.Changed)
                    return true;
                return false;
            }
        }
        #endregion


        protected override void Initialize()
        {
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesFreezeAssets);
		}

		protected override void OnCreateOes()
		{
			base.OnCreateOes();
			// A new message gets fresh details so nothing is loaded for it.
			FreezeAssetsInfo = new RFreezeAssetsInfo(this);
		}

		/// <summary>
		/// Метод сайвинга
		/// </summary>
		protected override void VirtSave(IRSaveProvider pConnection)
        {
			base.VirtSave(pConnection);
			
			// The details are saved before the client; with no members there is no client to save.
			FreezeAssetsInfo.Save(pConnection);
			
			if (ClientInfo != null)
			{
				((ROesMemberBase)ClientInfo).Oes = this;
				ClientInfo.Save(pConnection);
			}
		}


		/// <summary>
		/// Версия сообщения
		/// </summary>
		private static string _sVersion = "8";
	}

}
