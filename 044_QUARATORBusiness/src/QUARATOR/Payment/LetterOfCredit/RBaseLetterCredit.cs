/*
 * Holds a set of nullable values for subclasses of this abstract RBusinessObject<IConvertible>
 * type, and ties them through attributes to the procedures LC.LC_Get and LC.LC_Save. Every getter
 * first calls the base class's CheckLoad and then returns its private backing field. Every setter
 * writes the field and calls NotifyPropertyChanged only when the new value differs from the stored
 * one. On the class, attributes also bind the Name, ID, ApplicationStateID, TypeID and New members
 * and four context values. No setter calls CheckLoad, so writes go straight to the field.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// Among the class-level entries, only ID sets explicit types and directions: Double on both
    /// sides and ParameterDirection.InputOutput for load and for save. So p_nDOID both sends a
    /// value and receives one back in either procedure call. The four RContextParameter entries
    /// take SEID, EMID, OPID and PHID from RContextParameter and repeat the same p_n name in both
    /// positions. The New entry has an empty first argument where the other saved entries give an
    /// N42 name.
    /// </summary>
    [RSavedClassProperty("N42DOCD", "p_sDOCD", "Name")]
    [RSavedClassProperty("", "New", "New")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedClassProperty("N42SCDE", "p_nSCDE", "ApplicationStateID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RLoadProcedure("LC.LC_Get")]
    [RSavedClassProperty("p_nDOID", "p_nDOID", "ID", LoadOraType = DbParameterType.Double, LoadDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Double, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedProcedure("LC.LC_Save")]
    [RSavedClassProperty("N42OBTP", "p_nOBTP", "TypeID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    public abstract class RBaseLetterCredit : RBusinessObject<IConvertible>
    {
        #region protected properties

        /// <summary>
        /// DTST sets SavedOraType to DateTime but gives no load type, so only the save side is
        /// pinned. The lifted != in its setter compares DateTime ticks and ignores Kind. Assigning
        /// the same tick count with a different Kind therefore leaves the field and any listeners
        /// untouched.
        /// </summary>
        [RSavedProperty("N42DTST", "p_dDTST", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DTST
        {
            // Each get runs CheckLoad first, so even code inside this class or a subclass that
            // reads DTST depends on that check. The private field _dtst can still be read directly
            // without it.
            get
            {
                CheckLoad();
                return _dtst;
            }
            set
            {
                // Two nulls compare equal here, so assigning null when the value is already null
                // raises nothing. Null against any value counts as a change, in either direction.
                if (_dtst != value)
                {
                    // The field is written before the notification, so a handler that reads DTST
                    // back through the getter already sees the new value.
                    _dtst = value;
                    // The expression lambda names the property by symbol instead of by string, so
                    // renaming the property through the compiler keeps this call in step.
                    NotifyPropertyChanged(() => DTST);
                }
            }
        }

        /// <summary>
        /// For decimal? the lifted comparison uses decimal equality, which ignores scale. With 1.0
        /// stored, assigning 1.00 compares equal, so no notification fires and the field keeps 1.0
        /// with its single decimal place.
        /// </summary>
        [RSavedProperty("N42AGID", "p_nAGID")]
        protected decimal? AGID
        {
            get
            {
                // What comes back is exactly what was last stored in _agid, with no conversion and
                // no substituted default, so an unset value reads as null.
                CheckLoad();
                return _agid;
            }
            set
            {
                if (_agid != value)
                {
                    _agid = value;
                    NotifyPropertyChanged(() => AGID);
                }
            }
        }

        /// <summary>
        /// The attribute sets no SavedOraType, so unlike DTST the type used for p_nCLID is not
        /// fixed by this declaration.
        /// </summary>
        [RSavedProperty("N42CLID", "p_nCLID")]
        protected decimal? CLID
        {
            get
            {
                CheckLoad();
                return _clid;
            }
            set
            {
                if (_clid != value)
                {
                    _clid = value;
                    NotifyPropertyChanged(() => CLID);
                }
            }
        }

        /// <summary>
        /// SavedSize 20 is declared on the attribute, but the setter checks no length: a
        /// 25-character string is stored and notified like any other. The comparison is ordinal
        /// string equality, so "a" and "A" count as different values.
        /// </summary>
        [RSavedProperty("N42FLAG", "p_sFLAG", SavedOraType = DbParameterType.NVarChar2, SavedSize = 20)]
        protected string FLAG
        {
            get
            {
                CheckLoad();
                return _flag;
            }
            set
            {
                // The private field starts as null, not as an empty string. On a fresh object,
                // assigning "" therefore counts as a change and notifies, while assigning null
                // does not.
                if (_flag != value)
                {
                    _flag = value;
                    NotifyPropertyChanged(() => FLAG);
                }
            }
        }

        /// <summary>
        /// DTEX, like DEND below it, pins SavedOraType to DateTime. Because the type is nullable, a
        /// missing date is held as null rather than as DateTime.MinValue.
        /// </summary>
        [RSavedProperty("N42DTEX", "p_dDTEX", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DTEX
        {
            get
            {
                CheckLoad();
                return _dtex;
            }
            set
            {
                if (_dtex != value)
                {
                    _dtex = value;
                    NotifyPropertyChanged(() => DTEX);
                }
            }
        }

        /// <summary>
        /// Nothing here checks DEND against DTEX or DTST. Each setter compares only with its own
        /// old value, so any combination of the three dates is accepted.
        /// </summary>
        [RSavedProperty("N42DEND", "p_dDEND", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DEND
        {
            get
            {
                CheckLoad();
                return _dend;
            }
            set
            {
                if (_dend != value)
                {
                    _dend = value;
                    NotifyPropertyChanged(() => DEND);
                }
            }
        }

        /// <summary>
        /// Setting DOBR to 0 is a real change from null, because the lifted comparison treats null
        /// and 0 as different. The first assignment of 0 notifies.
        /// </summary>
        [RSavedProperty("N42DOBR", "p_nDOBR")]
        protected decimal? DOBR
        {
            get
            {
                CheckLoad();
                return _dobr;
            }
            set
            {
                if (_dobr != value)
                {
                    _dobr = value;
                    NotifyPropertyChanged(() => DOBR);
                }
            }
        }

        /// <summary>
        /// COMM declares the largest size in this class: 4000, against 2000 for DOCN and DOCA, 250
        /// for EDSC and 20 for FLAG.
        /// </summary>
        [RSavedProperty("N42COMM", "p_sCOMM", SavedOraType = DbParameterType.NVarChar2, SavedSize = 4000)]
        protected string COMM
        {
            get
            {
                CheckLoad();
                return _comm;
            }
            set
            {
                if (_comm != value)
                {
                    _comm = value;
                    NotifyPropertyChanged(() => COMM);
                }
            }
        }

        /// <summary>
        /// DOCN and DOCA share the NVarChar2 type and size 2000 and differ only in their names. By
        /// these declarations, a value that fits one fits the other.
        /// </summary>
        [RSavedProperty("N42DOCN", "p_sDOCN", SavedOraType = DbParameterType.NVarChar2, SavedSize = 2000)]
        protected string DOCN
        {
            get
            {
                CheckLoad();
                return _docn;
            }
            set
            {
                if (_docn != value)
                {
                    _docn = value;
                    NotifyPropertyChanged(() => DOCN);
                }
            }
        }

        [RSavedProperty("N42DOCA", "p_sDOCA", SavedOraType = DbParameterType.NVarChar2, SavedSize = 2000)]
        protected string DOCA
        {
            get
            {
                CheckLoad();
                return _doca;
            }
            set
            {
                if (_doca != value)
                {
                    _doca = value;
                    NotifyPropertyChanged(() => DOCA);
                }
            }
        }

        /// <summary>
        /// A setter that raises no notification has not rejected anything. It means the new value
        /// compared equal to the old one, so the field was left as it was.
        /// </summary>
        [RSavedProperty("N42MBID", "p_nMBID")]
        protected decimal? MBID
        {
            get
            {
                CheckLoad();
                return _mbid;
            }
            set
            {
                if (_mbid != value)
                {
                    _mbid = value;
                    NotifyPropertyChanged(() => MBID);
                }
            }
        }

        /// <summary>
        /// XINF is the only property with the XML type on save, yet it is held as a string and
        /// compared as text. Two documents that differ only in whitespace or attribute order count
        /// as different and notify. The setter does not check that the text is well formed.
        /// </summary>
        [RSavedProperty("N42XINF", "p_sXINF", SavedOraType = DbParameterType.XML)]
        protected string XINF
        {
            get
            {
                CheckLoad();
                return _xinf;
            }
            set
            {
                if (_xinf != value)
                {
                    _xinf = value;
                    NotifyPropertyChanged(() => XINF);
                }
            }
        }

        /// <summary>
        /// OIDS, OIDC and OIDB are three separate decimal? values. Setting one never touches the
        /// others, and each raises only its own property name.
        /// </summary>
        [RSavedProperty("N42OIDS", "p_nOIDS")]
        protected decimal? OIDS
        {
            get
            {
                CheckLoad();
                return _oids;
            }
            set
            {
                if (_oids != value)
                {
                    _oids = value;
                    NotifyPropertyChanged(() => OIDS);
                }
            }
        }

        /// <summary>
        /// DNRG pins the DateTime type on save. Because DateTime equality is by ticks, two values
        /// one tick apart count as different. A value rebuilt from a coarser source can therefore
        /// raise a change even when it looks the same to the second.
        /// </summary>
        [RSavedProperty("N42DNRG", "p_dDNRG", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DNRG
        {
            get
            {
                CheckLoad();
                return _dnrg;
            }
            set
            {
                if (_dnrg != value)
                {
                    _dnrg = value;
                    NotifyPropertyChanged(() => DNRG);
                }
            }
        }

        [RSavedProperty("N42OIDC", "p_nOIDC")]
        protected decimal? OIDC
        {
            get
            {
                CheckLoad();
                return _oidc;
            }
            set
            {
                if (_oidc != value)
                {
                    _oidc = value;
                    NotifyPropertyChanged(() => OIDC);
                }
            }
        }

        [RSavedProperty("N42OIDB", "p_nOIDB")]
        protected decimal? OIDB
        {
            get
            {
                CheckLoad();
                return _oidb;
            }
            set
            {
                if (_oidb != value)
                {
                    _oidb = value;
                    NotifyPropertyChanged(() => OIDB);
                }
            }
        }

        [RSavedProperty("N42FRID", "p_nFRID")]
        protected decimal? FRID
        {
            get
            {
                CheckLoad();
                return _frid;
            }
            set
            {
                if (_frid != value)
                {
                    _frid = value;
                    NotifyPropertyChanged(() => FRID);
                }
            }
        }

        /// <summary>
        /// SOID is the last entry whose first attribute argument begins with N42; from CRDT onward
        /// the names begin with N52. The second argument keeps its p_ form throughout.
        /// </summary>
        [RSavedProperty("N42SOID", "p_nSOID")]
        protected decimal? SOID
        {
            get
            {
                CheckLoad();
                return _soid;
            }
            set
            {
                if (_soid != value)
                {
                    _soid = value;
                    NotifyPropertyChanged(() => SOID);
                }
            }
        }

        /// <summary>
        /// The property is protected, so only this class and its subclasses can read or change
        /// CRDT. Any public access to these values has to be declared in a subclass.
        /// </summary>
        [RSavedProperty("N52CRDT", "p_nCRDT", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? CRDT
        {
            get
            {
                CheckLoad();
                return _crdt;
            }
            set
            {
                if (_crdt != value)
                {
                    _crdt = value;
                    NotifyPropertyChanged(() => CRDT);
                }
            }
        }

        /// <summary>
        /// USR0, USR1, USR2 and USR3 are held as decimal? rather than as strings. A value set here
        /// compares as a number, so 42 and 42.0 are the same to the setter.
        /// </summary>
        [RSavedProperty("N52USR0", "p_nUSR0")]
        protected decimal? USR0
        {
            get
            {
                CheckLoad();
                return _usr0;
            }
            set
            {
                if (_usr0 != value)
                {
                    _usr0 = value;
                    NotifyPropertyChanged(() => USR0);
                }
            }
        }

        /// <summary>
        /// DODT declares the DateTime save type on its attribute, while EDDT and DDBI further down
        /// declare none. Among the DateTime? properties, the saved type is therefore not set the
        /// same way everywhere.
        /// </summary>
        [RSavedProperty("N52DODT", "p_nDODT", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DODT
        {
            get
            {
                CheckLoad();
                return _dodt;
            }
            set
            {
                if (_dodt != value)
                {
                    _dodt = value;
                    NotifyPropertyChanged(() => DODT);
                }
            }
        }

        /// <summary>
        /// No sign or range is checked: SUMM accepts negative values and zero. Moving from 0 to
        /// null counts as a change and notifies.
        /// </summary>
        [RSavedProperty("N52SUMM", "p_nSUMM")]
        protected decimal? SUMM
        {
            get
            {
                CheckLoad();
                return _summ;
            }
            set
            {
                if (_summ != value)
                {
                    _summ = value;
                    NotifyPropertyChanged(() => SUMM);
                }
            }
        }

        /// <summary>
        /// CURC is stored as decimal?, so any value must already be numeric before this setter is
        /// reached; converting from text is the caller's job.
        /// </summary>
        [RSavedProperty("N52CURC", "p_nCURC")]
        protected decimal? CURC
        {
            get
            {
                CheckLoad();
                return _curc;
            }
            set
            {
                if (_curc != value)
                {
                    _curc = value;
                    NotifyPropertyChanged(() => CURC);
                }
            }
        }

        [RSavedProperty("N52VALD", "p_dVALD", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? VALD
        {
            get
            {
                CheckLoad();
                return _vald;
            }
            set
            {
                if (_vald != value)
                {
                    _vald = value;
                    NotifyPropertyChanged(() => VALD);
                }
            }
        }

        [RSavedProperty("N52USR1", "p_nUSR1")]
        protected decimal? USR1
        {
            get
            {
                CheckLoad();
                return _usr1;
            }
            set
            {
                if (_usr1 != value)
                {
                    _usr1 = value;
                    NotifyPropertyChanged(() => USR1);
                }
            }
        }

        /// <summary>
        /// Assigning DateTime.Now twice in a row usually raises two notifications, because the tick
        /// counts differ between the two calls.
        /// </summary>
        [RSavedProperty("N52EDDT", "p_dEDDT")]
        protected DateTime? EDDT
        {
            get
            {
                CheckLoad();
                return _eddt;
            }
            set
            {
                if (_eddt != value)
                {
                    _eddt = value;
                    NotifyPropertyChanged(() => EDDT);
                }
            }
        }

        /// <summary>
        /// EDSC's declared size is 250, the smallest among the sized strings. As elsewhere, a
        /// longer string is still held in full in _edsc.
        /// </summary>
        [RSavedProperty("N52EDSC", "p_sEDSC", SavedOraType = DbParameterType.NVarChar2, SavedSize = 250)]
        protected string EDSC
        {
            get
            {
                CheckLoad();
                return _edsc;
            }
            set
            {
                if (_edsc != value)
                {
                    _edsc = value;
                    NotifyPropertyChanged(() => EDSC);
                }
            }
        }

        /// <summary>
        /// The block from DAID through DCOD is mirrored by CAID through CHTD. DACC and CACC, DBIK
        /// and CBIK, DSWT and CSWT, DINN and CINN and the rest pair up with the same types. DDBI,
        /// DLBI and DDOC have no C counterpart, and BCID has no D counterpart.
        /// </summary>
        [RSavedProperty("N52DAID", "p_nDAID")]
        protected decimal? DAID
        {
            get
            {
                CheckLoad();
                return _daid;
            }
            set
            {
                if (_daid != value)
                {
                    _daid = value;
                    NotifyPropertyChanged(() => DAID);
                }
            }
        }

        /// <summary>
        /// DACC is numeric while DACN next to it is text. A value moved between them has to be
        /// converted by the caller, since neither setter converts.
        /// </summary>
        [RSavedProperty("N52DACC", "p_nDACC")]
        protected decimal? DACC
        {
            get
            {
                CheckLoad();
                return _dacc;
            }
            set
            {
                if (_dacc != value)
                {
                    _dacc = value;
                    NotifyPropertyChanged(() => DACC);
                }
            }
        }

        /// <summary>
        /// DACN is a string with neither SavedOraType nor SavedSize, so unlike FLAG or COMM no
        /// length is declared for it at all.
        /// </summary>
        [RSavedProperty("N52DACN", "p_sDACN")]
        protected string DACN
        {
            get
            {
                CheckLoad();
                return _dacn;
            }
            set
            {
                if (_dacn != value)
                {
                    _dacn = value;
                    NotifyPropertyChanged(() => DACN);
                }
            }
        }

        [RSavedProperty("N52DBID", "p_nDBID")]
        protected decimal? DBID
        {
            get
            {
                CheckLoad();
                return _dbid;
            }
            set
            {
                if (_dbid != value)
                {
                    _dbid = value;
                    NotifyPropertyChanged(() => DBID);
                }
            }
        }

        /// <summary>
        /// DBIK, DBKA, DSWT, DBNK and DBAD are all strings declared the same bare way. Each
        /// property repeats the accessor pattern on its own field, so a change to one setter's
        /// check does not carry over to the others.
        /// </summary>
        [RSavedProperty("N52DBIK", "p_sDBIK")]
        protected string DBIK
        {
            get
            {
                CheckLoad();
                return _dbik;
            }
            set
            {
                if (_dbik != value)
                {
                    _dbik = value;
                    NotifyPropertyChanged(() => DBIK);
                }
            }
        }

        [RSavedProperty("N52DBKA", "p_sDBKA")]
        protected string DBKA
        {
            get
            {
                CheckLoad();
                return _dbka;
            }
            set
            {
                if (_dbka != value)
                {
                    _dbka = value;
                    NotifyPropertyChanged(() => DBKA);
                }
            }
        }

        [RSavedProperty("N52DSWT", "p_sDSWT")]
        protected string DSWT
        {
            get
            {
                CheckLoad();
                return _dswt;
            }
            set
            {
                if (_dswt != value)
                {
                    _dswt = value;
                    NotifyPropertyChanged(() => DSWT);
                }
            }
        }

        [RSavedProperty("N52DBNK", "p_sDBNK")]
        protected string DBNK
        {
            get
            {
                CheckLoad();
                return _dbnk;
            }
            set
            {
                if (_dbnk != value)
                {
                    _dbnk = value;
                    NotifyPropertyChanged(() => DBNK);
                }
            }
        }

        [RSavedProperty("N52DBAD", "p_sDBAD")]
        protected string DBAD
        {
            get
            {
                CheckLoad();
                return _dbad;
            }
            set
            {
                if (_dbad != value)
                {
                    _dbad = value;
                    NotifyPropertyChanged(() => DBAD);
                }
            }
        }

        /// <summary>
        /// DCNT is a decimal? among string neighbours. Reading it never converts anything from
        /// them, because each property reads only its own field.
        /// </summary>
        [RSavedProperty("N52DCNT", "p_nDCNT")]
        protected decimal? DCNT
        {
            get
            {
                CheckLoad();
                return _dcnt;
            }
            set
            {
                if (_dcnt != value)
                {
                    _dcnt = value;
                    NotifyPropertyChanged(() => DCNT);
                }
            }
        }

        /// <summary>
        /// DINN and DKPP, like CINN and CKPP later, are kept as strings, so leading zeros survive.
        /// For example, "0012" is stored and compared as four characters, not as the number 12.
        /// </summary>
        [RSavedProperty("N52DINN", "p_sDINN")]
        protected string DINN
        {
            get
            {
                CheckLoad();
                return _dinn;
            }
            set
            {
                if (_dinn != value)
                {
                    _dinn = value;
                    NotifyPropertyChanged(() => DINN);
                }
            }
        }

        [RSavedProperty("N52DKPP", "p_sDKPP")]
        protected string DKPP
        {
            get
            {
                CheckLoad();
                return _dkpp;
            }
            set
            {
                if (_dkpp != value)
                {
                    _dkpp = value;
                    NotifyPropertyChanged(() => DKPP);
                }
            }
        }

        [RSavedProperty("N52DCCN", "p_nDCCN")]
        protected decimal? DCCN
        {
            get
            {
                CheckLoad();
                return _dccn;
            }
            set
            {
                if (_dccn != value)
                {
                    _dccn = value;
                    NotifyPropertyChanged(() => DCCN);
                }
            }
        }

        [RSavedProperty("N52DNAM", "p_sDNAM")]
        protected string DNAM
        {
            get
            {
                CheckLoad();
                return _dnam;
            }
            set
            {
                if (_dnam != value)
                {
                    _dnam = value;
                    NotifyPropertyChanged(() => DNAM);
                }
            }
        }

        /// <summary>
        /// DDBI is a DateTime? with no declared save type, so its attribute carries only the names
        /// N52DDBI and p_dDDBI.
        /// </summary>
        [RSavedProperty("N52DDBI", "p_dDDBI")]
        protected DateTime? DDBI
        {
            get
            {
                CheckLoad();
                return _ddbi;
            }
            set
            {
                if (_ddbi != value)
                {
                    _ddbi = value;
                    NotifyPropertyChanged(() => DDBI);
                }
            }
        }

        [RSavedProperty("N52DLBI", "p_sDLBI")]
        protected string DLBI
        {
            get
            {
                CheckLoad();
                return _dlbi;
            }
            set
            {
                if (_dlbi != value)
                {
                    _dlbi = value;
                    NotifyPropertyChanged(() => DLBI);
                }
            }
        }

        [RSavedProperty("N52DADR", "p_sDADR")]
        protected string DADR
        {
            get
            {
                CheckLoad();
                return _dadr;
            }
            set
            {
                if (_dadr != value)
                {
                    _dadr = value;
                    NotifyPropertyChanged(() => DADR);
                }
            }
        }

        [RSavedProperty("N52DDOC", "p_sDDOC")]
        protected string DDOC
        {
            get
            {
                CheckLoad();
                return _ddoc;
            }
            set
            {
                if (_ddoc != value)
                {
                    _ddoc = value;
                    NotifyPropertyChanged(() => DDOC);
                }
            }
        }

        /// <summary>
        /// DBST, DHTD and DCOD close the D block as decimal? values. Like every property here, they
        /// read as null rather than 0 until a value is stored.
        /// </summary>
        [RSavedProperty("N52DBST", "p_nDBST")]
        protected decimal? DBST
        {
            get
            {
                CheckLoad();
                return _dbst;
            }
            set
            {
                if (_dbst != value)
                {
                    _dbst = value;
                    NotifyPropertyChanged(() => DBST);
                }
            }
        }

        [RSavedProperty("N52DHTD", "p_nDHTD")]
        protected decimal? DHTD
        {
            get
            {
                CheckLoad();
                return _dhtd;
            }
            set
            {
                if (_dhtd != value)
                {
                    _dhtd = value;
                    NotifyPropertyChanged(() => DHTD);
                }
            }
        }

        [RSavedProperty("N52DCOD", "p_nDCOD")]
        protected decimal? DCOD
        {
            get
            {
                CheckLoad();
                return _dcod;
            }
            set
            {
                if (_dcod != value)
                {
                    _dcod = value;
                    NotifyPropertyChanged(() => DCOD);
                }
            }
        }

        /// <summary>
        /// CAID opens the C block and has its own field, _caid. These accessors never copy values
        /// from the D block into it.
        /// </summary>
        [RSavedProperty("N52CAID", "p_nCAID")]
        protected decimal? CAID
        {
            get
            {
                CheckLoad();
                return _caid;
            }
            set
            {
                if (_caid != value)
                {
                    _caid = value;
                    NotifyPropertyChanged(() => CAID);
                }
            }
        }

        [RSavedProperty("N52CACC", "p_nCACC")]
        protected decimal? CACC
        {
            get
            {
                CheckLoad();
                return _cacc;
            }
            set
            {
                if (_cacc != value)
                {
                    _cacc = value;
                    NotifyPropertyChanged(() => CACC);
                }
            }
        }

        [RSavedProperty("N52CACN", "p_sCACN")]
        protected string CACN
        {
            get
            {
                CheckLoad();
                return _cacn;
            }
            set
            {
                if (_cacn != value)
                {
                    _cacn = value;
                    NotifyPropertyChanged(() => CACN);
                }
            }
        }

        [RSavedProperty("N52CBID", "p_nCBID")]
        protected decimal? CBID
        {
            get
            {
                CheckLoad();
                return _cbid;
            }
            set
            {
                if (_cbid != value)
                {
                    _cbid = value;
                    NotifyPropertyChanged(() => CBID);
                }
            }
        }

        [RSavedProperty("N52CBIK", "p_sCBIK")]
        protected string CBIK
        {
            get
            {
                CheckLoad();
                return _cbik;
            }
            set
            {
                if (_cbik != value)
                {
                    _cbik = value;
                    NotifyPropertyChanged(() => CBIK);
                }
            }
        }

        [RSavedProperty("N52CBKA", "p_sCBKA")]
        protected string CBKA
        {
            get
            {
                CheckLoad();
                return _cbka;
            }
            set
            {
                if (_cbka != value)
                {
                    _cbka = value;
                    NotifyPropertyChanged(() => CBKA);
                }
            }
        }

        [RSavedProperty("N52CSWT", "p_sCSWT")]
        protected string CSWT
        {
            get
            {
                CheckLoad();
                return _cswt;
            }
            set
            {
                if (_cswt != value)
                {
                    _cswt = value;
                    NotifyPropertyChanged(() => CSWT);
                }
            }
        }

        [RSavedProperty("N52CBNK", "p_sCBNK")]
        protected string CBNK
        {
            get
            {
                CheckLoad();
                return _cbnk;
            }
            set
            {
                if (_cbnk != value)
                {
                    _cbnk = value;
                    NotifyPropertyChanged(() => CBNK);
                }
            }
        }

        [RSavedProperty("N52CBAD", "p_sCBAD")]
        protected string CBAD
        {
            get
            {
                CheckLoad();
                return _cbad;
            }
            set
            {
                if (_cbad != value)
                {
                    _cbad = value;
                    NotifyPropertyChanged(() => CBAD);
                }
            }
        }

        [RSavedProperty("N52CCNT", "p_nCCNT")]
        protected decimal? CCNT
        {
            get
            {
                CheckLoad();
                return _ccnt;
            }
            set
            {
                if (_ccnt != value)
                {
                    _ccnt = value;
                    NotifyPropertyChanged(() => CCNT);
                }
            }
        }

        /// <summary>
        /// BCID sits inside the C block but has no D counterpart. It is compared and notified the
        /// same way as its decimal? neighbours.
        /// </summary>
        [RSavedProperty("N52BCID", "p_nBCID")]
        protected decimal? BCID
        {
            get
            {
                CheckLoad();
                return _bcid;
            }
            set
            {
                if (_bcid != value)
                {
                    _bcid = value;
                    NotifyPropertyChanged(() => BCID);
                }
            }
        }

        [RSavedProperty("N52CINN", "p_sCINN")]
        protected string CINN
        {
            get
            {
                CheckLoad();
                return _cinn;
            }
            set
            {
                if (_cinn != value)
                {
                    _cinn = value;
                    NotifyPropertyChanged(() => CINN);
                }
            }
        }

        [RSavedProperty("N52CKPP", "p_sCKPP")]
        protected string CKPP
        {
            get
            {
                CheckLoad();
                return _ckpp;
            }
            set
            {
                if (_ckpp != value)
                {
                    _ckpp = value;
                    NotifyPropertyChanged(() => CKPP);
                }
            }
        }

        [RSavedProperty("N52CCCN", "p_nCCCN")]
        protected decimal? CCCN
        {
            get
            {
                CheckLoad();
                return _cccn;
            }
            set
            {
                if (_cccn != value)
                {
                    _cccn = value;
                    NotifyPropertyChanged(() => CCCN);
                }
            }
        }

        [RSavedProperty("N52CNAM", "p_sCNAM")]
        protected string CNAM
        {
            get
            {
                CheckLoad();
                return _cnam;
            }
            set
            {
                if (_cnam != value)
                {
                    _cnam = value;
                    NotifyPropertyChanged(() => CNAM);
                }
            }
        }

        [RSavedProperty("N52CBST", "p_nCBST")]
        protected decimal? CBST
        {
            get
            {
                CheckLoad();
                return _cbst;
            }
            set
            {
                if (_cbst != value)
                {
                    _cbst = value;
                    NotifyPropertyChanged(() => CBST);
                }
            }
        }

        [RSavedProperty("N52CADR", "p_sCADR")]
        protected string CADR
        {
            get
            {
                CheckLoad();
                return _cadr;
            }
            set
            {
                if (_cadr != value)
                {
                    _cadr = value;
                    NotifyPropertyChanged(() => CADR);
                }
            }
        }

        [RSavedProperty("N52CCOD", "p_nCCOD")]
        protected decimal? CCOD
        {
            get
            {
                CheckLoad();
                return _ccod;
            }
            set
            {
                if (_ccod != value)
                {
                    _ccod = value;
                    NotifyPropertyChanged(() => CCOD);
                }
            }
        }

        /// <summary>
        /// CHTD follows CCOD here, while in the D block DHTD comes before DCOD. The declaration
        /// order does not affect either getter or setter, since each touches only its own field.
        /// </summary>
        [RSavedProperty("N52CHTD", "p_nCHTD")]
        protected decimal? CHTD
        {
            get
            {
                CheckLoad();
                return _chtd;
            }
            set
            {
                if (_chtd != value)
                {
                    _chtd = value;
                    NotifyPropertyChanged(() => CHTD);
                }
            }
        }

        /// <summary>
        /// PBID, PSWT, PBNK, PBAD and PCNT reuse the BID, SWT, BNK, BAD and CNT endings of the D
        /// and C blocks with a P prefix, and keep the same types.
        /// </summary>
        [RSavedProperty("N52PBID", "p_nPBID")]
        protected decimal? PBID
        {
            get
            {
                CheckLoad();
                return _pbid;
            }
            set
            {
                if (_pbid != value)
                {
                    _pbid = value;
                    NotifyPropertyChanged(() => PBID);
                }
            }
        }

        [RSavedProperty("N52PSWT", "p_sPSWT")]
        protected string PSWT
        {
            get
            {
                CheckLoad();
                return _pswt;
            }
            set
            {
                if (_pswt != value)
                {
                    _pswt = value;
                    NotifyPropertyChanged(() => PSWT);
                }
            }
        }

        [RSavedProperty("N52PBNK", "p_sPBNK")]
        protected string PBNK
        {
            get
            {
                CheckLoad();
                return _pbnk;
            }
            set
            {
                if (_pbnk != value)
                {
                    _pbnk = value;
                    NotifyPropertyChanged(() => PBNK);
                }
            }
        }

        [RSavedProperty("N52PBAD", "p_sPBAD")]
        protected string PBAD
        {
            get
            {
                CheckLoad();
                return _pbad;
            }
            set
            {
                if (_pbad != value)
                {
                    _pbad = value;
                    NotifyPropertyChanged(() => PBAD);
                }
            }
        }

        [RSavedProperty("N52PCNT", "p_nPCNT")]
        protected decimal? PCNT
        {
            get
            {
                CheckLoad();
                return _pcnt;
            }
            set
            {
                if (_pcnt != value)
                {
                    _pcnt = value;
                    NotifyPropertyChanged(() => PCNT);
                }
            }
        }

        /// <summary>
        /// OWID is the last entry whose first attribute argument begins with N52. From USR2 onward,
        /// the first argument begins with U42 instead.
        /// </summary>
        [RSavedProperty("N52OWID", "p_nOWID")]
        protected decimal? OWID
        {
            get
            {
                CheckLoad();
                return _owid;
            }
            set
            {
                if (_owid != value)
                {
                    _owid = value;
                    NotifyPropertyChanged(() => OWID);
                }
            }
        }

        [RSavedProperty("U42USR2", "p_nUSR2")]
        protected decimal? USR2
        {
            get
            {
                CheckLoad();
                return _usr2;
            }
            set
            {
                if (_usr2 != value)
                {
                    _usr2 = value;
                    NotifyPropertyChanged(() => USR2);
                }
            }
        }

        [RSavedProperty("U42USR3", "p_nUSR3")]
        protected decimal? USR3
        {
            get
            {
                CheckLoad();
                return _usr3;
            }
            set
            {
                if (_usr3 != value)
                {
                    _usr3 = value;
                    NotifyPropertyChanged(() => USR3);
                }
            }
        }

        [RSavedProperty("U42WHPR", "p_sWHPR")]
        protected string WHPR
        {
            get
            {
                CheckLoad();
                return _whpr;
            }
            set
            {
                if (_whpr != value)
                {
                    _whpr = value;
                    NotifyPropertyChanged(() => WHPR);
                }
            }
        }

        [RSavedProperty("U42MEDP", "p_nMEDP")]
        protected decimal? MEDP
        {
            get
            {
                CheckLoad();
                return _medp;
            }
            set
            {
                if (_medp != value)
                {
                    _medp = value;
                    NotifyPropertyChanged(() => MEDP);
                }
            }
        }

        [RSavedProperty("U42MEDC", "p_sMEDC")]
        protected string MEDC
        {
            get
            {
                CheckLoad();
                return _medc;
            }
            set
            {
                if (_medc != value)
                {
                    _medc = value;
                    NotifyPropertyChanged(() => MEDC);
                }
            }
        }

        /// <summary>
        /// DLDT, DLDY and DLST hold a date, a number and a string side by side. Nothing here keeps
        /// them in step: setting DLDT neither recomputes DLDY nor touches DLST.
        /// </summary>
        [RSavedProperty("U42DLDT", "p_dDLDT", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? DLDT
        {
            get
            {
                CheckLoad();
                return _dldt;
            }
            set
            {
                if (_dldt != value)
                {
                    _dldt = value;
                    NotifyPropertyChanged(() => DLDT);
                }
            }
        }

        [RSavedProperty("U42DLDY", "p_nDLDY")]
        protected decimal? DLDY
        {
            get
            {
                CheckLoad();
                return _dldy;
            }
            set
            {
                if (_dldy != value)
                {
                    _dldy = value;
                    NotifyPropertyChanged(() => DLDY);
                }
            }
        }

        [RSavedProperty("U42DLST", "p_sDLST")]
        protected string DLST
        {
            get
            {
                CheckLoad();
                return _dlst;
            }
            set
            {
                if (_dlst != value)
                {
                    _dlst = value;
                    NotifyPropertyChanged(() => DLST);
                }
            }
        }

        [RSavedProperty("U42QUCA", "p_nQUCA")]
        protected decimal? QUCA
        {
            get
            {
                CheckLoad();
                return _quca;
            }
            set
            {
                if (_quca != value)
                {
                    _quca = value;
                    NotifyPropertyChanged(() => QUCA);
                }
            }
        }

        /// <summary>
        /// DOCT is a decimal? stored under U42DOCT, separate from the string properties DOCN and
        /// DOCA. No member here converts between them.
        /// </summary>
        [RSavedProperty("U42DOCT", "p_nDOCT")]
        protected decimal? DOCT
        {
            get
            {
                CheckLoad();
                return _doct;
            }
            set
            {
                if (_doct != value)
                {
                    _doct = value;
                    NotifyPropertyChanged(() => DOCT);
                }
            }
        }

        /// <summary>
        /// EXDT pins DateTime on save like DTEX does, but the two are separate fields: setting one
        /// leaves the other as it was.
        /// </summary>
        [RSavedProperty("U42EXDT", "p_dEXDT", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? EXDT
        {
            get
            {
                CheckLoad();
                return _exdt;
            }
            set
            {
                if (_exdt != value)
                {
                    _exdt = value;
                    NotifyPropertyChanged(() => EXDT);
                }
            }
        }

        /// <summary>
        /// Assigning an equal copy of the stored string raises no notification, because string !=
        /// compares characters rather than references.
        /// </summary>
        [RSavedProperty("U42SHNM", "p_sSHNM")]
        protected string SHNM
        {
            get
            {
                CheckLoad();
                return _shnm;
            }
            set
            {
                if (_shnm != value)
                {
                    _shnm = value;
                    NotifyPropertyChanged(() => SHNM);
                }
            }
        }

        [RSavedProperty("U42CONM", "p_sCONM")]
        protected string CONM
        {
            get
            {
                CheckLoad();
                return _conm;
            }
            set
            {
                if (_conm != value)
                {
                    _conm = value;
                    NotifyPropertyChanged(() => CONM);
                }
            }
        }

        [RSavedProperty("U42DEST", "p_sDEST")]
        protected string DEST
        {
            get
            {
                CheckLoad();
                return _dest;
            }
            set
            {
                if (_dest != value)
                {
                    _dest = value;
                    NotifyPropertyChanged(() => DEST);
                }
            }
        }

        /// <summary>
        /// AGDT and AGNM pair a date and a string, while AGID near the top is a decimal? in the N42
        /// group. As far as these accessors go, the three are unrelated.
        /// </summary>
        [RSavedProperty("U42AGDT", "p_dAGDT", SavedOraType = DbParameterType.DateTime)]
        protected DateTime? AGDT
        {
            get
            {
                CheckLoad();
                return _agdt;
            }
            set
            {
                if (_agdt != value)
                {
                    _agdt = value;
                    NotifyPropertyChanged(() => AGDT);
                }
            }
        }

        [RSavedProperty("U42AGNM", "p_sAGNM")]
        protected string AGNM
        {
            get
            {
                CheckLoad();
                return _agnm;
            }
            set
            {
                if (_agnm != value)
                {
                    _agnm = value;
                    NotifyPropertyChanged(() => AGNM);
                }
            }
        }

        /// <summary>
        /// RERA and BNRM have no range or scale check. A decimal holds 28 to 29 significant digits,
        /// and the setter stores whatever arrives within that.
        /// </summary>
        [RSavedProperty("U42RERA", "p_nRERA")]
        protected decimal? RERA
        {
            get
            {
                CheckLoad();
                return _rera;
            }
            set
            {
                if (_rera != value)
                {
                    _rera = value;
                    NotifyPropertyChanged(() => RERA);
                }
            }
        }

        [RSavedProperty("U42BNRM", "p_nBNRM")]
        protected decimal? BNRM
        {
            get
            {
                CheckLoad();
                return _bnrm;
            }
            set
            {
                if (_bnrm != value)
                {
                    _bnrm = value;
                    NotifyPropertyChanged(() => BNRM);
                }
            }
        }

        /// <summary>
        /// CDTP and DDTP form a pair of decimal? values with separate fields and separate
        /// notifications, much like the D and C blocks.
        /// </summary>
        [RSavedProperty("U42CDTP", "p_nCDTP")]
        protected decimal? CDTP
        {
            get
            {
                CheckLoad();
                return _cdtp;
            }
            set
            {
                if (_cdtp != value)
                {
                    _cdtp = value;
                    NotifyPropertyChanged(() => CDTP);
                }
            }
        }

        [RSavedProperty("U42DDTP", "p_nDDTP")]
        protected decimal? DDTP
        {
            get
            {
                CheckLoad();
                return _ddtp;
            }
            set
            {
                if (_ddtp != value)
                {
                    _ddtp = value;
                    NotifyPropertyChanged(() => DDTP);
                }
            }
        }

        [RSavedProperty("U42TAGO", "p_nTAGO")]
        protected decimal? TAGO
        {
            get
            {
                CheckLoad();
                return _tago;
            }
            set
            {
                if (_tago != value)
                {
                    _tago = value;
                    NotifyPropertyChanged(() => TAGO);
                }
            }
        }

        [RSavedProperty("U42PPID", "p_nPPID")]
        protected decimal? PPID
        {
            get
            {
                CheckLoad();
                return _ppid;
            }
            set
            {
                if (_ppid != value)
                {
                    _ppid = value;
                    NotifyPropertyChanged(() => PPID);
                }
            }
        }

        /// <summary>
        /// SEOW is the last property. Adding another one means repeating the whole pattern by hand:
        /// an RSavedProperty attribute, a getter that calls CheckLoad, a compare-and-notify setter
        /// and a private field below.
        /// </summary>
        [RSavedProperty("U42SEOW", "p_nSEOW")]
        protected decimal? SEOW
        {
            get
            {
                CheckLoad();
                return _seow;
            }
            set
            {
                if (_seow != value)
                {
                    _seow = value;
                    NotifyPropertyChanged(() => SEOW);
                }
            }
        }

        #endregion
        
        #region private fields

        /// <summary>
        /// Every backing field starts at its default, which is null, since all of them are nullable
        /// value types or strings. Within this class, only the setters above assign them.
        /// </summary>
        private DateTime? _dtst;

        private decimal? _agid;

        private decimal? _clid;

        /// <summary>
        /// The field is private, so subclasses have to go through FLAG, and so through CheckLoad
        /// and the change check, to reach this value.
        /// </summary>
        private string _flag;

        private DateTime? _dtex;

        private DateTime? _dend;

        private decimal? _dobr;

        private string _comm;

        private string _docn;

        private string _doca;

        private decimal? _mbid;

        /// <summary>
        /// The field holds the XML as plain text; nothing in this class parses it.
        /// </summary>
        private string _xinf;

        private decimal? _oids;

        private DateTime? _dnrg;

        private decimal? _oidc;

        private decimal? _oidb;

        private decimal? _frid;

        private decimal? _soid;

        private DateTime? _crdt;

        private decimal? _usr0;

        private DateTime? _dodt;

        /// <summary>
        /// Because this field is a decimal?, any arithmetic on it must handle null, for example
        /// SUMM ?? 0, which turns null into 0.
        /// </summary>
        private decimal? _summ;

        private decimal? _curc;

        private DateTime? _vald;

        private decimal? _usr1;

        private DateTime? _eddt;

        private string _edsc;

        private decimal? _daid;

        private decimal? _dacc;

        private string _dacn;

        private decimal? _dbid;

        private string _dbik;

        private string _dbka;

        private string _dswt;

        private string _dbnk;

        private string _dbad;

        private decimal? _dcnt;

        private string _dinn;

        private string _dkpp;

        private decimal? _dccn;

        private string _dnam;

        private DateTime? _ddbi;

        private string _dlbi;

        private string _dadr;

        private string _ddoc;

        private decimal? _dbst;

        private decimal? _dhtd;

        private decimal? _dcod;

        private decimal? _caid;

        private decimal? _cacc;

        private string _cacn;

        private decimal? _cbid;

        private string _cbik;

        private string _cbka;

        private string _cswt;

        private string _cbnk;

        private string _cbad;

        private decimal? _ccnt;

        private decimal? _bcid;

        private string _cinn;

        private string _ckpp;

        private decimal? _cccn;

        private string _cnam;

        private decimal? _cbst;

        private string _cadr;

        private decimal? _ccod;

        private decimal? _chtd;

        private decimal? _pbid;

        private string _pswt;

        private string _pbnk;

        private string _pbad;

        private decimal? _pcnt;

        private decimal? _owid;

        private decimal? _usr2;

        private decimal? _usr3;

        private string _whpr;

        private decimal? _medp;

        private string _medc;

        private DateTime? _dldt;

        private decimal? _dldy;

        private string _dlst;

        private decimal? _quca;

        private decimal? _doct;

        private DateTime? _exdt;

        private string _shnm;

        private string _conm;

        private string _dest;

        private DateTime? _agdt;

        private string _agnm;

        private decimal? _rera;

        private decimal? _bnrm;

        private decimal? _cdtp;

        private decimal? _ddtp;

        private decimal? _tago;

        private decimal? _ppid;

        /// <summary>
        /// This class declares no constructor, so nothing in it gives this field a value except
        /// SEOW's setter.
        /// </summary>
        private decimal? _seow;

        #endregion




    }}
