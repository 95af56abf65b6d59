/*
 * Plain data holders passed between the forms and the collections that read and store them.
 * Nullable numbers follow one pattern: an RNullableInt field, an int property that reads and
 * writes its value, and an ...S property that exposes the holder itself so that IsNull can be read
 * or set. Because code such as StrNew.VersionS.IsNull = true assigns through a property getter,
 * RNullableInt is a reference type, and the S getter hands out the same instance the class holds.
 * Constructors create every holder, so the int setters work at once.
 */
using System;

namespace TreeProject
{
	/// <summary>
	/// An exchange format: its number, name and type (T80CNMK, T80CLDS, T80CSTK).
	/// </summary>
	public class StructFormatsOfFile
	{
		/// <summary>
		/// The format number that FillTree matches against StructTypeOfFile.Index and shows before
		/// the name.
		/// </summary>
		private int index;
		private string name;
		private string type;

		public int Index
		{
			get {return index;}
			set {index=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string Type
		{
			get {return type;}
			set {type=value;}
		}
	}
	/// <summary>
	/// A file type of a format: the format number, the type's name in the format, its title, form algorithm, type and the query numbers before the first '^' of Query.
	/// </summary>
	public class StructTypeOfFile
	{
		/// <summary>
		/// The number of the format this type belongs to; FillTree places the type under the format
		/// with an equal Index.
		/// </summary>
		private int index;
		/// <summary>
		/// Together with Index, this identifies the file type in Read, Delete and the edit form's
		/// InitForm.
		/// </summary>
		private string nameInFormat;
		private string name;
		/// <summary>
		/// Passed as Aform of new messages and as the key for reading message lists.
		/// </summary>
		private string typeForm;
		private string type;
		/// <summary>
		/// May be null; FileQuery_Click treats null like an empty list and opens the add form.
		/// </summary>
		private string query;

		public int Index
		{
			get {return index;}
			set {index=value;}
		}

		public string NameInFormat
		{
			get {return nameInFormat;}
			set {nameInFormat=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string TypeForm
		{
			get {return typeForm;}
			set {typeForm=value;}
		}

		public string Type
		{
			get {return type;}
			set {type=value;}
		}

		public string Query
		{
			get {return query;}
			set {query=value;}
		}
	}
	/// <summary>
	/// The converters of a file type: the name and parameters of the one run on the file (F) and on import (I).
	/// </summary>
	public class StructConvertorProperties
	{
		private string nameF;
		private string propertiesF;
		private string nameI;
		private string propertiesI;

		public string NameF
		{
			get {return nameF;}
			set {nameF=value;}
		}

		public string PropertiesF
		{
			get {return propertiesF;}
			set {propertiesF=value;}
		}

		public string NameI
		{
			get {return nameI;}
			set {nameI=value;}
		}

		public string PropertiesI
		{
			get {return propertiesI;}
			set {propertiesI=value;}
		}
	}
	/// <summary>
	/// The further settings of a file type; a number read as empty is marked through the RNullableInt of its ...S property.
	/// </summary>
	public class StructAddTypeOfFile
	{
		/// <summary>
		/// Each holder starts non-null from the constructor. Setting an ...S property to null would
		/// make the matching int property throw NullReferenceException.
		/// </summary>
		private RNullableInt maxNClearingP;
		private RNullableInt wayFormFields;
		private RNullableInt signUse;
		private RNullableInt condPClMes;
		private RNullableInt sizeShiftM;
		private RNullableInt codeStateMes;
		private string featuresFFile;
		private string maskFNFile;
		private string directory;
		private StructConvertorProperties convProperty;

		/// <summary>
		/// Creates every holder and the converter record, so both the int setters and ConvProperty
		/// members can be used straight after construction.
		/// </summary>
		public StructAddTypeOfFile()
		{
			maxNClearingP=new RNullableInt();
			wayFormFields=new RNullableInt();
			signUse=new RNullableInt();
			condPClMes=new RNullableInt();
			sizeShiftM=new RNullableInt();
			codeStateMes=new RNullableInt();
			convProperty=new StructConvertorProperties();
		}

		/// <summary>
		/// The int getter returns the stored value even when IsNull is set, so callers check the
		/// ...S property first, as Form1 does for WayFormFields.
		/// </summary>
		public int MaxNClearingP
		{
			get {return maxNClearingP.value;}
			set {maxNClearingP.value=value;}
		}
		public RNullableInt MaxNClearingPS
		{
			get {return maxNClearingP;}
			set {maxNClearingP=value;}
		}

		/// <summary>
		/// When this is null, Form1 passes 0 as the way of forming fields.
		/// </summary>
		public int WayFormFields
		{
			get {return wayFormFields.value;}
			set {wayFormFields.value=value;}
		}
		public RNullableInt WayFormFieldsS
		{
			get {return wayFormFields;}
			set {wayFormFields=value;}
		}

		public int SignUse
		{
			get {return signUse.value;}
			set {signUse.value=value;}
		}
		public RNullableInt SignUseS
		{
			get {return signUse;}
			set {signUse=value;}
		}

		public int CondPClMes
		{
			get {return condPClMes.value;}
			set {condPClMes.value=value;}
		}
		public RNullableInt CondPClMesS
		{
			get {return condPClMes;}
			set {condPClMes=value;}
		}

		public int SizeShiftM
		{
			get {return sizeShiftM.value;}
			set {sizeShiftM.value=value;}
		}
		public RNullableInt SizeShiftMS
		{
			get {return sizeShiftM;}
			set {sizeShiftM=value;}
		}

		public int CodeStateMes
		{
			get {return codeStateMes.value;}
			set {codeStateMes.value=value;}
		}
		public RNullableInt CodeStateMesS
		{
			get {return codeStateMes;}
			set {codeStateMes=value;}
		}

		public string FeaturesFFile
		{
			get {return featuresFFile;}
			set {featuresFFile=value;}
		}

		public string MaskFNFile
		{
			get {return maskFNFile;}
			set {maskFNFile=value;}
		}

		public string Directory
		{
			get {return directory;}
			set {directory=value;}
		}

		/// <summary>
		/// Created in the constructor, so its four strings can be set without creating it first.
		/// </summary>
		public StructConvertorProperties ConvProperty
		{
			get {return convProperty;}
			set {convProperty=value;}
		}
	}
	/// <summary>
	/// A message type of a file type (an X06 row); Rowid identifies the row.
	/// </summary>
	public class StructMessageOfFile
	{
		/// <summary>
		/// Kept as a string and used only to identify the row.
		/// </summary>
		private string rowid;
		private string name;
		private string description;
		private string aform;
		private string ftype;
		private string code;
		private RNullableInt identif;
		private RNullableInt funcCode;
		private string type;
		private string query;
		private string typeCPr;

		/// <summary>
		/// Only the two nullable numbers are created; the string members start null.
		/// </summary>
		public StructMessageOfFile()
		{
			identif=new RNullableInt();
			funcCode=new RNullableInt();
		}

		public string Rowid
		{
			get {return rowid;}
			set {rowid=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string Description
		{
			get {return description;}
			set {description=value;}
		}

		public string Aform
		{
			get {return aform;}
			set {aform=value;}
		}

		public string Ftype
		{
			get {return ftype;}
			set {ftype=value;}
		}

		public string Code
		{
			get {return code;}
			set {code=value;}
		}

		/// <summary>
		/// As elsewhere, read IdentifS.IsNull before trusting this value.
		/// </summary>
		public int Identif
		{
			get {return identif.value;}
			set {identif.value=value;}
		}
		public RNullableInt IdentifS
		{
			get {return identif;}
			set {identif=value;}
		}

		public int FuncCode
		{
			get {return funcCode.value;}
			set {funcCode.value=value;}
		}
		public RNullableInt FuncCodeS
		{
			get {return funcCode;}
			set {funcCode=value;}
		}

		public string Type
		{
			get {return type;}
			set {type=value;}
		}

		public string Query
		{
			get {return query;}
			set {query=value;}
		}

		public string TypeCPr
		{
			get {return typeCPr;}
			set {typeCPr=value;}
		}
	}
	/// <summary>
	/// A message of a file (an X07 row): its form algorithm, file type, code, identifier and definition; Rowid identifies the row.
	/// </summary>
	public class StructContMessage
	{
		/// <summary>
		/// Same members as StructMessageOfFile but a separate type, so one cannot be passed where
		/// the other is expected.
		/// </summary>
		private string rowid;
		private string name;
		private string description;
		private string aform;
		private string ftype;
		private string code;
		private RNullableInt identif;
		private RNullableInt funcCode;
		private string type;
		private string query;
		private string typeCPr;

		public StructContMessage()
		{
			identif=new RNullableInt();
			funcCode=new RNullableInt();
		}

		public string Rowid
		{
			get {return rowid;}
			set {rowid=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string Description
		{
			get {return description;}
			set {description=value;}
		}

		public string Aform
		{
			get {return aform;}
			set {aform=value;}
		}

		public string Ftype
		{
			get {return ftype;}
			set {ftype=value;}
		}

		public string Code
		{
			get {return code;}
			set {code=value;}
		}

		public int Identif
		{
			get {return identif.value;}
			set {identif.value=value;}
		}
		public RNullableInt IdentifS
		{
			get {return identif;}
			set {identif=value;}
		}

		public int FuncCode
		{
			get {return funcCode.value;}
			set {funcCode.value=value;}
		}
		public RNullableInt FuncCodeS
		{
			get {return funcCode;}
			set {funcCode=value;}
		}

		public string Type
		{
			get {return type;}
			set {type=value;}
		}

		public string Query
		{
			get {return query;}
			set {query=value;}
		}

		public string TypeCPr
		{
			get {return typeCPr;}
			set {typeCPr=value;}
		}
	}
	/// <summary>
	/// An incoming message type: form algorithm, file type, identifier (Iden) and the numbers of its queries (Numbquery); Rowid identifies the row.
	/// </summary>
	public class StructIncMOfFile
	{
		/// <summary>
		/// Iden is a string kept apart from the nullable number Identif; both exist side by side.
		/// </summary>
		private string rowid;
		private string name;
		private string description;
		private string aform;
		private string ftype;
		private string code;
		private RNullableInt identif;
		private RNullableInt funcCode;
		private string type;
		private string query;
		private string typeCPr;
		private string iden;
		private string numbquery;

		/// <summary>
		/// Iden and Numbquery start null along with the other strings.
		/// </summary>
		public StructIncMOfFile()
		{
			identif=new RNullableInt();
			funcCode=new RNullableInt();
		}

		public string Rowid
		{
			get {return rowid;}
			set {rowid=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string Description
		{
			get {return description;}
			set {description=value;}
		}

		public string Aform
		{
			get {return aform;}
			set {aform=value;}
		}

		public string Ftype
		{
			get {return ftype;}
			set {ftype=value;}
		}

		public string Code
		{
			get {return code;}
			set {code=value;}
		}

		public int Identif
		{
			get {return identif.value;}
			set {identif.value=value;}
		}
		public RNullableInt IdentifS
		{
			get {return identif;}
			set {identif=value;}
		}

		public int FuncCode
		{
			get {return funcCode.value;}
			set {funcCode.value=value;}
		}
		public RNullableInt FuncCodeS
		{
			get {return funcCode;}
			set {funcCode=value;}
		}

		public string Type
		{
			get {return type;}
			set {type=value;}
		}

		public string Query
		{
			get {return query;}
			set {query=value;}
		}

		public string TypeCPr
		{
			get {return typeCPr;}
			set {typeCPr=value;}
		}

		public string Iden
		{
			get {return iden;}
			set {iden=value;}
		}

		public string Numbquery
		{
			get {return numbquery;}
			set {numbquery=value;}
		}
	}
	/// <summary>
	/// A field of a message: its form algorithm, identifier, data type, format, lengths and properties.
	/// </summary>
	public class StrFields
	{
		private string algForm;
		private string idenField;
		private string dataType;
		private string tformat;
		/// <summary>
		/// Both lengths are nullable, so an empty length is marked through BlengthS or MinlengthS
		/// rather than stored as 0.
		/// </summary>
		private RNullableInt blength;
		private RNullableInt minlength;
		private string property;
		private string description;

		/// <summary>
		/// Creates both length holders so Blength and Minlength can be set at once.
		/// </summary>
		public StrFields()
		{
			blength=new RNullableInt();
			minlength=new RNullableInt();
		}

		public string AlgForm
		{
			get {return algForm;}
			set {algForm=value;}
		}

		public string IdenField
		{
			get {return idenField;}
			set {idenField=value;}
		}

		public string DataType
		{
			get {return dataType;}
			set {dataType=value;}
		}

		public string Tformat
		{
			get {return tformat;}
			set {tformat=value;}
		}

		public int Blength
		{
			get {return blength.value;}
			set {blength.value=value;}
		}
		public RNullableInt BlengthS
		{
			get {return blength;}
			set {blength=value;}
		}

		public int Minlength
		{
			get {return minlength.value;}
			set {minlength.value=value;}
		}
		public RNullableInt MinlengthS
		{
			get {return minlength;}
			set {minlength=value;}
		}

		public string Property
		{
			get {return property;}
			set {property=value;}
		}

		public string Description
		{
			get {return description;}
			set {description=value;}
		}


	}
	/// <summary>
	/// A subfield of a form algorithm (an X05 row): code, version, name and list of fields.
	/// </summary>
	public class StrSubFields
	{
		/// <summary>
		/// AlgForm and Code form the key that SubfieldRedactForm refuses to change.
		/// </summary>
		private string algForm;
		private string code;
		/// <summary>
		/// An empty version box is stored as IsNull; SubfieldRedactForm passes 0 to Subfields.Read
		/// for a null version.
		/// </summary>
		private RNullableInt version;
		private string name;
		private string fieldList;

		/// <summary>
		/// Only the version holder needs creating; the string members start null.
		/// </summary>
		public StrSubFields()
		{
			version=new RNullableInt();
		}

		public string AlgForm
		{
			get {return algForm;}
			set {algForm=value;}
		}

		public string Code
		{
			get {return code;}
			set {code=value;}
		}

		public int Version
		{
			get {return version.value;}
			set {version.value=value;}
		}
		public RNullableInt VersionS
		{
			get {return version;}
			set {version=value;}
		}

		public string Name
		{
			get {return name;}
			set {name=value;}
		}

		public string FieldList
		{
			get {return fieldList;}
			set {fieldList=value;}
		}
	}
}
