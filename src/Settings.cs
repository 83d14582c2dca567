/*
 * Provides the abstract base for solver settings, which formats values for display, persists them
 * as XML and raises change events. Subclasses supply the per-property rules for display, editing,
 * validity, styles and predefined choices, and they fill the virtual Save and Resume hooks. The
 * public Save and Resume wrap those hooks with a SolverSettings root element and a fixed en-US
 * culture, and Resume also mutes setting events. Displayed values pass through the
 * FormatDisplayString overloads, which convert quantities into the chosen unit system and round
 * them to SignificantDigits. SetPropertyAndFireEvent lets subclass setters store a value and raise
 * PropertyValueChanged.
 */
using System;
using System.Linq;
using Melmedex.Core.DataModel.DataObjects;
using Melmedex.Core.Units;
using System.Xml;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.ComponentModel;

namespace Melmedex.SolverManager.ServerLib
{
	/// <summary>
	/// The untyped bounds let callers read a range without knowing its element type; the generic
	/// form below hides them with typed ones.
	/// </summary>
	public interface ISolverSettingRange
	{
		object Minimum { get; set; }
		object Maximum { get; set; }
	}

	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public interface ISolverSettingRange<T> : ISolverSettingRange
	{
		new T Minimum { get; set; }
		new T Maximum { get; set; }
	} 

	/// <summary>
	/// These bit flags are combined to tell an editor how to present a property; ReadOnly is zero,
	/// so it is the value when no other flag is set.
	/// </summary>
	[Flags]
	public enum PropertyItemStyles
	{
		ReadOnly              = 0,
		Error                 = 1,
		AcceptValidExpression = 2,
		Password              = 16,
		FileSelect            = 32,
		Expression            = 64,
		EvalExpression        = 128,
		SpinButton            = 256,
		FolderOpen            = 512,
		FileSave              = 1024,
		ContextMenu           = 2048,
		YesNo                 = 4096,
		PIS_PF                = 8192,
		FileOpen              = 16384,
		Font                  = 32768,
		Color                 = 65536,
		Buttons               = 131072,
		Number                = 262144,
		Boolean               = 524288,
		Edit                  = 1048576,
		ComboBox              = 2097152,
		Slider                = 4194304,
		Dialog                = 8388608
	}

	/// <summary>
	/// Both delegates receive the settings object that raised the event and an untyped payload.
	/// </summary>
	public delegate void SettingMessageRaisedDelegate( SolverSettings sender, object args );
	public delegate void SettingValueChangedDelegate( SolverSettings sender, object args );

	/// <summary>
	/// Represents a serializable SolverSettings object.
	/// </summary>
	[Serializable, TypeConverter(typeof (ExpandableObjectConverter))]
	public abstract class SolverSettings : DataObject
	{
		/// <summary>
		/// Each new settings object starts with five significant digits, the SI unit system,
		/// Celsius temperatures, angles not in degrees, time validation on and the beta key off.
		/// </summary>
		public SolverSettings()
		{
			ValidateTimes = true;
			SignificantDigits = 5;
			MetricTemperatureInCelsius = true; 
			UnitSystemName = "SI";
			BetaKeyOn = false;
			AngleInDegrees = false;
		}

		#region localization functions

		public abstract string GetLocalizedString( string id );

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Gets or sets the location of the solver.
		/// </summary>
		/// <value>The location of the solver.</value>
		public string Location
		{
			get { return location; }
			set { location = value; }
		}

		/// <summary>
		/// Gets or sets the name of the unit system.
		/// </summary>
		/// <value>The name of the unit system.</value>
		public string UnitSystemName
		{
			get
			{
				return unitSystemName;
			}

			set
			{
				unitSystemName = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of significant digits.
		/// </summary>
		/// <value>The significant digits.</value>
		public int SignificantDigits
		{
			get { return significantDigits; }
			set { significantDigits = value; }
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; }
		}

		public bool MetricTemperatureInCelsius
		{
			get { return metricTemperatureInCelsius; }
			set { metricTemperatureInCelsius = value; }
		}

		public bool BetaKeyOn
		{
			get { return betaKeyOn; }
			set { betaKeyOn = value; }
		}

		public bool AngleInDegrees
		{
			get { return angleInDegrees; }
			set { angleInDegrees = value; }
		}

		#endregion


		#region Event handlers

		public event SettingValueChangedDelegate SettingValueChanged;
		public event SettingMessageRaisedDelegate SettingMessageRaised;
		public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged;

		#endregion

		/// <summary>
		/// The unit is always the SI one for the named quantity, so callers must pass a value
		/// already in SI; no conversion is done here.
		/// </summary>
		public static Quantity CreateQuantity( double value, string quantityName )
		{
			string strUnit = UnitsManager.GetQuantityUnitForUnitSystem( "SI", quantityName ); //always get mks unit since input val should always be mks unit
			return new Quantity( value, strUnit );
		}

		#region Validation Functions and Properties

		/// <summary>
		/// This property is write-only and is read back as validateTimes by IsValidEndTime; setting
		/// it to false makes every end time pass.
		/// </summary>
		public bool ValidateTimes
		{
			set { validateTimes = value; }
		}

		         
		/// <summary>
		/// While this flag is set, OnSettingValueChanged and OnSettingMessageRaised drop their
		/// events; OnPropertyValueChanged does not check it.
		/// </summary>
		protected void SuppressEventNotification()
		{
			suppressEvents = true;
		}

		protected void UnsuppressEventNotification()
		{
			suppressEvents = false;
		}

		/// <summary>
		/// Sets the specified field and fires property value changed event
		/// </summary>
		/// <param name="field">Field to set</param>
		/// <param name="value">New value for the field</param>
		/// <param name="property">Expression for this property</param>
		protected void SetPropertyAndFireEvent<T>(ref T field, T value, System.Linq.Expressions.Expression<Func<T>> property)
		{
			// The expression body must be a member access such as () => Name, and the member's
			// name becomes the event's Name; any other expression shape makes the cast below
			// throw.
			if ( property == null )
			{
				throw new ArgumentNullException( "property" );
			}

			// A null old value never counts as equal, so going from null to null still raises the
			// event.
			if ( field != null && field.Equals( value ) )
			{
				// Do not fire property changed if the new value is the same as the existing.
				return;
			}

			string propName = ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name;
			PropertyValueChangedEventArgs eventData = new PropertyValueChangedEventArgs();
			eventData.Name = propName;
			eventData.PropertyType = typeof(T);
			eventData.PreviousValue = field;
			eventData.NewValue = value;

			// The field is written before the event fires, so handlers that read the property see
			// the new value.
			field = value;

			OnPropertyValueChanged(eventData);
		}
	
		protected virtual void OnSettingValueChanged( object args )
		{
			if ( SettingValueChanged != null )
			{
				if ( !suppressEvents )
				{
					SettingValueChanged( this, args );
				}
			}
		}

		protected virtual void OnSettingMessageRaised( object args )
		{
			if (SettingMessageRaised != null)
			{
				if (!suppressEvents)
				{
					SettingMessageRaised(this, args);
				}
			}
		}

		/// <summary>
		/// This method ignores suppressEvents, so PropertyValueChanged is not muted during Resume.
		/// </summary>
		protected virtual void OnPropertyValueChanged(PropertyValueChangedEventArgs e)
		{
			if (PropertyValueChanged != null)
			{
				PropertyValueChanged(this, e);
			}
		}

		/// <summary>
		/// An integer whose text is longer than significantDigits characters switches to general
		/// format with that precision. With 5 digits, 1234567 becomes 1.2346e+06, while 12345
		/// prints as it is. The length includes a leading minus sign.
		/// </summary>
		protected internal string FormatDisplayString(int value)
		{
			 if (value.ToString().Length > significantDigits)
			 {
				 return string.Format("{0:g" + significantDigits.ToString() + "}", value);
			 }
			 return string.Format("{0}", value);
		}

		/// <summary>
		/// The method looks up the quantity names that use the value's unit and formats the value
		/// under the first of them.
		/// </summary>
		protected internal string FormatDisplayString(Quantity value)
		{
			string quantityName = Melmedex.Core.Units.UnitsManager.GetQuantityNamesForUnit(value.Unit)[0];
			return FormatDisplayString(value, quantityName);
		}

		/// <summary>
		/// Angles go to one of two fixed systems, chosen by angleInDegrees. Other quantities use
		/// unitSystemName. When temperatures are not metric Celsius, or the quantity is Force,
		/// Pressure or Heat Transfer Coefficient, a DS_SOLV_ system name is swapped for its named
		/// counterpart, and names not listed pass through unchanged.
		/// </summary>
		protected virtual string FormatDisplayString(Quantity value, string quantityName)
		{
			Quantity newValue = null;
			if (quantityName == "Angle")
			{
				string system;
				if (angleInDegrees)
				{
					system = "microMKS";
				}
				else
				{
					system = "DS_SOLV_MKS";
				}
				string strUnit = Melmedex.Core.Units.UnitsManager.GetQuantityUnitForUnitSystem(system, "Angle");
				newValue = value.ConvertUnit(strUnit);
			}
			else
			{
				string system = unitSystemName;
				if (!MetricTemperatureInCelsius || quantityName == "Force" || quantityName == "Pressure" || quantityName == "Heat Transfer Coefficient")
				{
					if (unitSystemName == "DS_SOLV_CGS")
					{
						system = "CGS";
					}
					else if (unitSystemName == "DS_SOLV_MKS")
					{
						system = "SI";
					}
					else if (unitSystemName == "DS_SOLV_NMM")
					{
						system = "Newton millimeter";
					}
					else if (unitSystemName == "DS_SOLV_UMKS")
					{
						system = "microMKS";
					}
					else if (unitSystemName == "DS_SOLV_BFT")
					{
						system = "English Engineering";
					}
					else if (unitSystemName == "DS_SOLV_BIN")
					{
						system = "US Engineering";
					}
				}

				string strUnit;
				// Empty and Dimensionless quantity names target no unit. A unitless value headed
				// for no unit is kept as it is; anything else is converted into the target unit by
				// UnitsManager.ConvertUnit.
				if (string.IsNullOrEmpty(quantityName) || (quantityName == "Dimensionless")) 
				{
					strUnit = "";
				}
				else
				{
					strUnit = Melmedex.Core.Units.UnitsManager.GetQuantityUnitForUnitSystem(system, quantityName);
				}
				if (!value.HasUnit && string.IsNullOrEmpty(strUnit))
				{
					newValue = value;
				}
				else
				{
					double newValueAmount = Melmedex.Core.Units.UnitsManager.ConvertUnit(value.Value, value.Unit, strUnit, quantityName);
					newValue = new Quantity(newValueAmount, strUnit);
				}
			}

			// The converted amount is rounded by the double overload and followed by its unit
			// string, which may be empty.
			string valueString = FormatDisplayString(newValue.Value);
			return string.Format("{0} {1}", valueString, newValue.Unit);
		}

		/// <summary>
		/// pwrLimit is 10 to the power SignificantDigits, so with 5 digits it is 100000.
		/// </summary>
		protected internal string FormatDisplayString(double value)
		{
			double pwrLimit = Double.Parse("1.0e" + SignificantDigits.ToString(), CultureInfo.InvariantCulture);
			// Magnitudes above pwrLimit, and nonzero values strictly between -0.1 and 0.1, use
			// exponent format, and trailing zeros of the fraction are then dropped. For example,
			// 200000 formats as 2.00000e+005; its fraction 00000 trims to empty, giving 2.e+005.
			if (value > pwrLimit || value < -1.0 * pwrLimit ||(value > -0.1 && value < 0.1 && value != 0.0))
			{
				string valueString = String.Format("{0:e" + SignificantDigits.ToString() + "}", value);
				string fraction = valueString.Substring(2, valueString.Substring(2).LastIndexOf('e'));
				string trimmedFraction = valueString.Substring(2, valueString.Substring(2).LastIndexOf('e')).TrimEnd(new char[] { '0' });
				if (fraction == trimmedFraction)
					return valueString;
				return valueString.Replace(fraction, trimmedFraction);
			}
			// Whole numbers inside the range print in full with a trailing decimal separator, so
			// 250 shows as "250." with a period separator; other values use general format, and
			// 3.14159265 becomes 3.1416 with 5 digits.
			if ((value % 1) == 0)
			{
				return value.ToString() + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			}
			else
			{
				return string.Format("{0:g" + SignificantDigits.ToString() + "}", value);
			}
		}

		#endregion

		#region DataObject pure virtual functions

		public bool CanParameterize(string propertyName)
		{
			return false;
		}

		public virtual object Increment(string propertyName)
		{
			return null;
		}		

		/// <summary>
		/// The default range leaves both bounds null; subclasses override this method to supply
		/// real limits.
		/// </summary>
		public virtual ISolverSettingRange Range(string propertyName)
		{
			return new SolverSettingRange<object>(null, null);
		}

		/// <summary>
		/// The formatter is chosen by the runtime type of the value returned by GetProperty:
		/// doubles and ints are rounded, and strings pass through unchanged.
		/// </summary>
		public virtual string GetDisplayString(string propertyName)
		{
			object value = GetProperty(propertyName);
			Type fieldType = value.GetType();

			if (fieldType == typeof (double))
				return FormatDisplayString((double)value);
			if (fieldType == typeof (int))
				return FormatDisplayString((int)value);
			if (fieldType == typeof (string))
				return value.ToString();

			return string.Format("{0} (TODO!)", propertyName);
		}

		#endregion

		#region Save/Resume

		/// <summary>
		/// This method wraps the output of the virtual Save(XmlTextWriter) in a SolverSettings root
		/// element and returns the whole document as a string.
		/// </summary>
		public string Save()
		{
			// Switches to en-US while writing so that numbers go into the XML with a '.'
			// separator. The culture is restored even if Save throws.
			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
			StringBuilder buffer = new StringBuilder();
			try
			{
				StringWriter stringWriter = new StringWriter(buffer);
				XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("SolverSettings");
				Save(xmlWriter);
				xmlWriter.WriteEndElement();
				xmlWriter.WriteEndDocument();
				// Closing the writer flushes any pending output into buffer before buffer is read
				// below.
				xmlWriter.Close();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
			return buffer.ToString();
		}

		/// <summary>
		/// Subclasses override this method to write their fields as children of the root element;
		/// the base writes nothing.
		/// </summary>
		public virtual void Save(XmlTextWriter xmlWriter)
		{
		}

		public void Resume(string xmlString)
		{
			// Events stay muted while values are restored. If parsing throws, they are unmuted and
			// the thread culture is restored all the same.
			SuppressEventNotification();
			CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
			try
			{
				XmlDocument document = new XmlDocument();
				// No external resources are resolved while the XML loads.
				document.XmlResolver = null;
				document.LoadXml(xmlString);
				// If the document has no SolverSettings root, SelectSingleNode returns null, and
				// that null is passed on to Resume.
				XmlNode rootNode = document.SelectSingleNode("SolverSettings");
				Resume(rootNode);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = prevCulture;
				UnsuppressEventNotification();
			}
		}

		/// <summary>
		/// The base implementation reads nothing; subclasses parse what their Save override wrote.
		/// </summary>
		public virtual void Resume(XmlNode xmlNode)
		{
		}

		#endregion

		#region Time Validation helpers

		/// <summary>
		/// This object must implement ISupportsTimeSteps, because otherwise the as-casts give null.
		/// Steps run from 1 to Count, and a new end time must lie strictly between its neighbours.
		/// With end times 1, 2 and 3, setting step 2 to 2.5 passes while 3 fails, and a single step
		/// always passes.
		/// </summary>
		protected bool IsValidEndTime(int step, double val)
		{
			if (!validateTimes)
				return true;

			if ((this as ISupportsTimeSteps).Count == 1)
				return true;

			if ((step > 1) && (val <= (this as ISupportsTimeSteps).EndTime(step - 1)))
				return false;

			if ((step < (this as ISupportsTimeSteps).Count) && (val >= (this as ISupportsTimeSteps).EndTime(step + 1)))
				return false;

			return true;
		}

		#endregion
		/// <summary>
		/// Subclasses decide, for each property name, whether the property is shown, editable and
		/// valid, which editor style it gets, and which predefined choices it offers. GetType takes
		/// a string, so it overloads object.GetType rather than replacing it.
		/// </summary>
		public abstract bool AllowDisplay( string propertyName );
		public abstract bool AllowEdit( string propertyName );
		public abstract bool IsValid( string propertyName );
		public abstract PropertyItemStyles GetType( string propertyName );
		public abstract void GetPredefinedStrings( string propertyName, out string[] strings, out uint[] values );

		bool validateTimes = true;
		bool suppressEvents = false;

		bool readOnly = false;

		string location;
		/// <summary>
		/// FormatDisplayString reads unitSystemName and angleInDegrees directly, and subclasses can
		/// write these protected fields without going through the properties.
		/// </summary>
		protected string unitSystemName;
		int significantDigits;
		protected bool metricTemperatureInCelsius;
		bool betaKeyOn;
		protected bool angleInDegrees;
	}
}
