/*
 * Base for regulation-diagram nodes. It keeps the time zone and operation parameters in the node's
 * property bag and resolves inherited values up a single-parent chain. A node's parent is the sink
 * of its one output relation, so a node with none is a root. CalculatedTimeZone and
 * CalculatedSerializedParameters walk that chain to the first node that sets its own value.
 * Parameters builds value objects from the owning typical reglament's operation, fills them from
 * the serialized string, and re-serializes the set on every value change. A TypicalOperation
 * change drops those values and clears the string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.Common;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.Reglament
{
	public abstract class RReglamentDiagramNode : RDiagramNode
	{
		/// <summary>
		/// Cached parameter values, where null means not built yet. GetParameters fills it, and a
		/// TypicalOperation change resets it.
		/// </summary>
		private ReadOnlyCollection<RTypicalReglamentParameterValue> m_Parameters;
		
		private RReglamentDiagramNode GetParent()
		{
			RReglamentDiagramNode retval = null;
			// Output relations point from child to parent, so two or more would give the node two
			// parents and are rejected.
			if (OutputRelations.Count > 1) {
				throw new InvalidOperationException("В иерархической структуре может быть только один родительский элемент");
			}
			if(OutputRelations.Count == 1)
			{
				retval = OutputRelations[0].Sink as RReglamentDiagramNode;
			}
			return retval;
		}
		/// <summary>
		/// Родительский элемент
		/// </summary>
		public RReglamentDiagramNode Parent
		{
			get {
				return GetParent();
			}
		}

		/// <summary>
		/// Часовой пояс
		/// </summary>
		public int TimeZone
		{
			get
			{
				return Convert.ToInt32(GetPropertyValue("TimeZone", 0));
			}
			set
			{
				SetPropertyValue("TimeZone", value);
				NotifyPropertyChanged("TimeZone");
				NotifyPropertyChanged("TimeZoneStringValue");
			}
		}

		private int GetCalculatedTimeZone()
		{
			int retval = 0;
			// Example: if the node and its parent are disabled and the grandparent is enabled with
			// TimeZone 3, the result is 3. If no node in the chain is enabled, the result is 0.
			if (TimeZoneEnabled) {
				retval = TimeZone;
			} else {
				for (var parent = Parent; parent != null; parent = parent.Parent) {
					if (parent.TimeZoneEnabled) {
						retval = parent.TimeZone;
						break;
					}
				}
			}
			return retval;
		}
		public int CalculatedTimeZone
		{
			get {
				return GetCalculatedTimeZone();
			}
		}

		private string GetCalculatedSerializedParameters()
		{
			string retval = String.Empty;
			// An empty string counts as not set, so the first ancestor with a non-empty string
			// supplies the value; if there is none, the result is empty.
			if (!String.IsNullOrEmpty(SerializedParameters)) {
				retval = SerializedParameters;
			} else {
				for (var parent = Parent; parent != null; parent = parent.Parent) {
					if (!String.IsNullOrEmpty(parent.SerializedParameters)) {
						retval = parent.SerializedParameters;
						break;
					}
				}
			}
			return retval;
		}
		public string CalculatedSerializedParameters
		{
			get {
				return GetCalculatedSerializedParameters();
			}
		}

		public string TimeZoneStringValue
		{
			get
			{
				// Example: 3 gives "+3 GMT", -5 gives "-5 GMT", and 0 gives "0 GMT" with no sign.
				return String.Format("{0}{1} GMT", (TimeZone > 0) ? "+" : String.Empty, TimeZone);
			}
		}
		
		/// <summary>
		/// Атрибут "Часовой пояс установлен"
		/// </summary>
		public bool TimeZoneEnabled
		{
			get
			{
				return Convert.ToBoolean(GetPropertyValue("TimeZoneEnabled", false));
			}
			set
			{
				SetPropertyValue("TimeZoneEnabled", value);
				NotifyPropertyChanged("TimeZoneEnabled");
			}
		}
		
		protected override void OnOwnedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Parameters depend on the typical operation. Handlers are therefore detached from the
			// old values, the cache is dropped and the stored string is cleared; the next
			// Parameters read rebuilds them.
			if (e.PropertyName == "TypicalOperation") {
				if (m_Parameters != null) {
					foreach(RTypicalReglamentParameterValue val in m_Parameters) {
						val.PropertyChanged -= val_PropertyChanged;
					}
				}
				m_Parameters = null;
				SerializedParameters = String.Empty;
				NotifyPropertyChanged("Parameters");
			}

			base.OnOwnedObject_PropertyChanged(sender, e);
		}
		
		internal RTypicalReglament TypicalReglament
		{
			get {
				return Diagram as RTypicalReglament;
			}
		}

		private ReadOnlyCollection<RTypicalReglamentParameterValue> GetParameters()
		{
			// Assumes the node belongs to an RTypicalReglament diagram. It creates one value per
			// parameter of that diagram's typical operation, each starting with a null value.
			if (m_Parameters == null) {
				var list = new List<RTypicalReglamentParameterValue>();
				if (TypicalReglament.TypicalOperation != null) {
					// Добавим типовые параметры
					foreach(RTypicalOperationParameter item in TypicalReglament.TypicalOperation.Parameters) {
						RTypicalReglamentParameterValue val = new RTypicalReglamentParameterValue(item, null);
						list.Add(val);
					}
				}
				// m_Parameters must be assigned before SetSerializedParameters, because that
				// method finds values through Parameters and would otherwise re-enter this builder
				// endlessly.
				m_Parameters = new ReadOnlyCollection<RTypicalReglamentParameterValue>(list);
				SetSerializedParameters(SerializedParameters);
				// Handlers are attached only after the stored values are restored, so loading
				// itself does not rewrite SerializedParameters.
				foreach(RTypicalReglamentParameterValue val in m_Parameters) {
					val.PropertyChanged += val_PropertyChanged;
				}
			}
			return m_Parameters;
		}
		private void val_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any change to any one value re-serializes the whole parameter set into the property
			// bag.
			SerializedParameters = GetSerializedParameters();
		}
		
		public ReadOnlyCollection<RTypicalReglamentParameterValue> Parameters
		{
			get {
				return GetParameters();
			}
		}

		private RTypicalReglamentParameterValue FindParameter(string paramName)
		{
			RTypicalReglamentParameterValue retval = null;
			foreach (RTypicalReglamentParameterValue val in Parameters) {
				// Names match case-insensitively by upper-casing both sides. The first match wins,
				// and the result is null if nothing matches.
				if (val.TypicalOperationParameter.Name.ToUpper() == paramName.ToUpper()) {
					retval = val;
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Written without a change notification, unlike TimeZone and TimeZoneEnabled.
		/// </summary>
		internal String SerializedParameters
		{
			get {
				return Convert.ToString(GetPropertyValue("SerializedParameters", String.Empty));
			}
			set {
				SetPropertyValue("SerializedParameters", value);
			}
		}
		

		private void SetSerializedParameters(String serializedParameters)
		{
			if (!String.IsNullOrEmpty(serializedParameters)) {
				// The format is name¤value¤ pairs read two at a time. Example: "A¤5¤B¤x¤" splits
				// into A, 5, B, x and "", and the trailing empty element falls on a name slot and
				// is skipped. Unknown names are ignored. A value that fails to assign, or is
				// missing at the end, is logged to the protocol and skipped.
				String[] arr = serializedParameters.Split(new[] {'¤'});
				for (int i = 0; i < arr.Length; i += 2) {
					string paramName = arr[i];
					if (!String.IsNullOrEmpty(paramName)) {
						RTypicalReglamentParameterValue val = FindParameter(paramName);
						if (val != null) {
							try {
								String paramValue = arr[i + 1];
								val.Value = paramValue;
							} catch(Exception exc) {
								REnvironment.Current.Protocol.PutExceptionMessage(exc);
							}
						}
					}
				}
			}
		}

		private String GetSerializedParameters()
		{
			StringBuilder sb = new StringBuilder();
			foreach (RTypicalReglamentParameterValue val in Parameters) {
				// Writes only values whose text is non-empty, each as name¤value¤, so a non-empty
				// result always ends with the separator.
				if (val.Value != null) {
					string str = val.Value.ToString();
					if (!String.IsNullOrEmpty(str)) {
						sb.Append(val.TypicalOperationParameter.Name);
						sb.Append('¤');
						object value = val.Value;
						Type type = value.GetType();
						// double and decimal values go through Convert.ToInt64, which rounds half
						// to even: 2.5 becomes 2, 3.5 becomes 4 and 3.7 becomes 4.
						if (type == typeof(double) || type == typeof(decimal)) {
							value = Convert.ToInt64(value);
						}
						sb.Append(value.ToString());
						sb.Append('¤');
					}
				}
			}
			return sb.ToString();
		}
	}
}
