/*
 * Defines a placeholder type named "<Нет>" that is marked loaded, abstract and standard, and that
 * always reports no children and not being a root.
 */
namespace QUARATOR.TypeManager
{
	using QUARATOR.Collection;
	using QUARATOR.Core;
	using QUARATOR.Common;
	using System.Xml.Serialization;

	using CT = Core.Metadata.Internal;
	using System.Windows;

	/// <summary>
	/// Класс
	/// </summary>
	internal class REmptyType : RType
	{
		public REmptyType()
			: base()
		{
		}

		protected override void Initialize()
		{
			// These flags are set after base.Initialize, so they override whatever the base setup
			// assigns.
			base.Initialize();

			_IsLoad = true;
			IsAbstract = true;
			IsStandard = true;
			Name = "<Нет>";
			ParentTypeID = long.MaxValue;
		}

		[XmlIgnore]
		public override bool HasChildren
		{
			get
			{
				return false;
			}
		}

		[XmlIgnore]
		public override bool IsRoot
		{
			get
			{
				return false;
			}
		}
	}
}
