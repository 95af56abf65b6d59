/*
 * Service adapter that looks up the accept belonging to an owner object: the owner's type and ID
 * go in as inputs, and the accept ID and accept type come back as output parameters.
 */
using System;
using System.Data;

using QUARATOR.Business.Security;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile
{
  [RServiceName("CARTOTEKA.GetAcceptByOwner", AutoAddErrorParam = false)]
	public class RGetAcceptIDByObject : RExecServiceAdapter
	{
		#region Con-/destructors

		public RGetAcceptIDByObject ()			: base()
		{
		}
		
    public RGetAcceptIDByObject( IObject p_Owner ) : this()
    {
      objOwner = p_Owner;
    }

    #endregion
    /// <summary>
    /// Set only by the owner constructor; TypeID and ObjectID read through it, so an instance made
    /// with the parameterless constructor cannot supply its inputs.
    /// </summary>
    private IObject objOwner;

    [RServiceProperty( "p_n79MBST" )]
    public long TypeID 
		{
			get { return objOwner.TypeID; }
		}
		
		[RServiceProperty( "p_n79MBID" )]
    public decimal ObjectID
    {
      get
      {
        return objOwner.ID;
      }
    }		

		#region Out
    //*** Идентификатор акцепта
    private decimal m_nAcceptID = 0m;
    /// <summary>
    /// Идентификатор акцепта
    /// </summary>
		[RServiceProperty( "p_n79ACID", OutDbType = DbParameterType.Number, Direction = ParameterDirection.Output )]
		public decimal AcceptID
		{
			get { return m_nAcceptID; }
			// The setter receives the output value, which stays 0 if none is written.
			set { m_nAcceptID = value; }
		}


		#endregion

		#region Out
    //*** Тип акцепта
    private long m_nAcceptTypeID = 0;
    /// <summary>
    /// Тип акцепта
    /// </summary>
		[RServiceProperty( "p_n79OBTP", OutDbType = DbParameterType.Int32, Direction = ParameterDirection.Output )]
		public long AcceptTypeID
		{
			get { return m_nAcceptTypeID; }
			set { m_nAcceptTypeID = value; }
		}

		#endregion

	}
}
