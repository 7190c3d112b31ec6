/*
 * Keeps an in-memory handbook of device descriptions and answers queries against it by operation
 * code. initialize registers the handled codes and builds the list once through
 * fillDeviceDescriptionList. execute then routes each query to one handler, which reads named
 * parameters from the query and writes its answer back into the same query. All handlers share the
 * one description list and look entries up by group, type and code. When no code matches, a lookup
 * falls back to the first entry with the same group and type, so the order in which entries are
 * added decides what a fallback returns.
 */
using System;
using System.Collections.Generic;
using telrara.Executors;
using telrara.Buses;
using bravobex.Adapters;

namespace bravobex.Executors
{
	/// <summary>
	/// The description list is the executor's only state, so every handler reads the same entries
	/// built during initialize.
	/// </summary>
	public class bravobexHardwareHandbookExecutor : CExecutor
	{
		// deviceds description list
		private List<IDeviceHandbookDescription> _device_descriptions;
		// initialize
		public override void initialize()
		{
			// The base class runs its own setup first. Each code registered below has a branch in
			// execute, so a new code needs a matching branch there. The list must be created
			// before fillDeviceDescriptionList runs, because addDeviceDescription silently drops
			// entries while the list is null.
			base.initialize();
			// add operation codes
			this.addOperationCode( 2137 );
			this.addOperationCode( 2138 );
			this.addOperationCode( 2139 );
			this.addOperationCode( 2154 );
			this.addOperationCode( 2178 );
			this.addOperationCode( 2193 );
			this.addOperationCode( 2243 );
			this.addOperationCode( 2248 );
			// device dscriptions list
			_device_descriptions = new List<IDeviceHandbookDescription>();
			// fill in
			fillDeviceDescriptionList();
		}
		// is creatable
		public override bool isCreatable()
		{
			// Creation is allowed unconditionally; no state is checked.
			return true;
		}
		// execute
		public override void execute( IQuery query )
		{
			// Each handled code is compared in turn and execute returns after the first match; a
			// code not listed falls through and leaves the query untouched.
			if ( query.OperationCode == 2137 )
			{
				updateValueTypeByDeviceType( query );
				return;
			}
			if ( query.OperationCode == 2138 )
			{
				updateCatalogueProperties( query );
				return;
			}
			if ( query.OperationCode == 2139 )
			{
				getDeviceNames( query );
				return;
			}
			if ( query.OperationCode == 2154 )
			{
				getHandbookDeviceDescription( query );
				return;
			}
			if ( query.OperationCode == 2178 )
			{
				getSensorError( query );
				return;
			}
			if ( query.OperationCode == 2193 )
			{
				checkElectronicMarkProperties( query );
				return;
			}
			if ( query.OperationCode == 2243 )
			{
				getZeroValuePropertyString( query );
				return;
			}
			if ( query.OperationCode == 2248 )
			{
				getTemperatureCoefficient( query );
				return;
			}
		}
		// get device names
		private void getDeviceNames( IQuery query )
		{
			// Builds a map from a group and type key to the localized catalogue name over every
			// entry; the device code is not part of the key.
			Dictionary<string, string> device_names = new Dictionary<string, string>();
			foreach ( IDeviceHandbookDescription description in _device_descriptions )
			{
				int device_group = description.DeviceGroup;
				int device_type = description.DeviceType;
				string catology_device_name = description.CatologyDeviceName;
				// Both numbers are padded to two digits, so group 1, type 2 becomes "01.02" and
				// group 1, type 10 becomes "01.10". Entries sharing group and type, such as the
				// two piezometer codes, produce the same key. The indexer assignment overwrites
				// instead of throwing, so the entry added last wins.
				string key = String.Format( "{0:00}.{1:00}", device_group, device_type );
				device_names[key] = catology_device_name;
			}
			// The dictionary is returned under "DeviceNames"; an empty description list yields an
			// empty dictionary.
			query.setParameter( "DeviceNames", device_names );
		}
		// update catolgue
		private void updateCatalogueProperties( IQuery query )
		{
			IActiveDevice device_object = query.getParameter<IActiveDevice>( "Device" );
			// The device comes from the "Device" parameter; when it is null nothing is changed.
			if ( device_object == null ) return;
			int device_group = device_object.GroupNumber;
			int device_type = device_object.TypeNumber;
			int device_code = device_object.CodeNumber;
			// The lookup uses the group/type fallback. For example, a device of group 1, type 3,
			// code 5 has no exact entry, so it gets the crackmeter names from the code 1 entry.
			IDeviceHandbookDescription description = getDeviceDescription( device_group, device_type, device_code );
			// Without any match the device keeps its current catalogue and default names.
			if ( description != null )
			{
				device_object.CatologyDeviceName = description.CatologyDeviceName;
				device_object.DefaultName = description.DefaultName;
			}
		}
		// update value type
		private void updateValueTypeByDeviceType( IQuery query )
		{
		}
		// get all description
		private void getHandbookDeviceDescription( IQuery query )
		{
			// Group and type are always read, while the code is optional. With a code, the lookup
			// tries the exact code before falling back; without one, the first entry of that group
			// and type is taken.
			int device_group = query.getParameter<int>( "device_group" );
			int device_type = query.getParameter<int>( "device_type" );
			IDeviceHandbookDescription description = null;
			if ( query.isParameterExists( "device_code" ) )
			{
				int device_code = query.getParameter<int>( "device_code" );
				description = getDeviceDescription( device_group, device_type, device_code );
			}
			else
			{
				description = getDeviceDescription( device_group, device_type );
			}
			// The result is written under "description" even when no entry matched, so callers
			// receive null in that case.
			query.setParameter( "description", description );
		}
		// getSensorError
		private void getSensorError( IQuery query )
		{
			// Reads the device, the parameter name and the measured value. The answer is the error
			// figure that the matching description gives for that parameter and value.
			IActiveDevice device = query.getParameter<IActiveDevice>( "Device" );
			string parameter_name = query.getParameter<string>( "ParameterName" );
			double value = query.getParameter<double>( "Value" );
			// mistake
			double error_value = 0.0;
			if ( device != null )
			{
				IActiveDevice device_object = device;
				if ( device_object != null )
				{
					IDeviceHandbookDescription description = getDeviceDescription( device_object.GroupNumber, device_object.TypeNumber, device_object.CodeNumber );
					if ( description != null )
					{
						// The value is narrowed to float for getParameterError. The description
						// decides how the name and value pick among the figures registered through
						// addParameterError.
						error_value = description.getParameterError( parameter_name, (float)value );
					}
				}
			}
			// The result is always written under "ErrorValue", including the 0.0 default.
			query.setParameter( "ErrorValue", error_value );
		}
		// electronic mark properties
		private void checkElectronicMarkProperties( IQuery query )
		{
		}
		// zero value
		private void getZeroValuePropertyString( IQuery query )
		{
		}
		// temperature coefficient
		private void getTemperatureCoefficient( IQuery query )
		{
		}
		// check read only
		private void checkReadOnlyProperty( IActiveDevice device_object )
		{
		}
		// get electronic mark names
		private string[] getElecronicMarkNames( int device_group, int device_type )
		{
			if ( device_group == 1 )
			{
				if ( device_type == 1 )
				{
					return new string[] { "G", "K", "alpha", "beta" };
				}
				if ( device_type == 2 )
				{
					return new string[] { "A", "B", "G", "alpha" };
				}
				if ( device_type == 3 )
				{
					return new string[] { "A", "B", "alpha" };
				}
				if ( device_type == 6 )
				{
					return new string[] { "A", "B", "G", "alpha" };
				}
				if ( device_type == 7 )
				{
					return new string[] { "Ax", "Bx", "Cx", "Ay", "By", "Cy" };
				}
				if ( device_type == 8 )
				{
					return new string[] { "Lmin", "Lmax" };
				}
				if ( device_type == 9 )
				{
					return new string[] { "G", "alpha" };
				}
			}
			return new string[0];
		}
		// set default value
		private void setDefaultValue( IActiveDevice device_object, IProperty property )
		{
		}
		// fill in description list
		private void fillDeviceDescriptionList()
		{
			// One variable is reused for every entry: a new object is created, configured, and
			// handed to addDeviceDescription before the next assignment replaces it.
			IDeviceHandbookDescription description = null;
			// descriptions
			description = new CSensorHandbookDescription();
			// This is the only entry with type 0 in group 1, so any lookup for group 1, type 0
			// lands on it, through an exact match or through the fallback.
			description.DeviceGroup = 1;
			description.DeviceType = 0;
			description.DescriptorListName = "Vibrating Wire";
			// Display names go through LocalizerBus.getL, while DescriptorListName and ClassName
			// stay literal strings.
			description.CatologyDeviceName = LocalizerBus.getL( "Vibrating wire" );
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL( "Sensor" );
			description.MainParameterName = "Frequency";
			// add in list
			addDeviceDescription( description );
			// datchik deformacii nakladnoj
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 1;
			description.DeviceCode = 1;
			description.DescriptorListName = "Tensiometer";
			description.CatologyDeviceName = LocalizerBus.getL("TensiometerNakl");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("VWStrainGage");
			description.MainParameterName = "Deformation";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			// The zero-value flag above is set through the sensor class type. Each
			// addParameterError call passes a parameter name and three float values, which
			// getSensorError later reaches through getParameterError.
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Deformation", -4000.0f, 4000.0f, 15.0f );
			// add in list
			addDeviceDescription( description );
			// datchik deformacii zaklepkoj
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 1;
			// This entry has the same group and type as the previous one and differs only by code.
			// Because it is added second, a group/type fallback for type 1 returns the code 1
			// entry instead.
			description.DeviceCode = 2;
			description.DescriptorListName = "Tensiometer";
			description.CatologyDeviceName = LocalizerBus.getL("TensiometerZakl");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("VWStrainGage");
			description.MainParameterName = "Deformation";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			// This deformation range is narrower than the code 1 entry's -4000 to 4000, while the
			// error figure stays at 15.
			description.addParameterError( "Deformation", -3000.0f, +3000.0f, 15.0f );
			// add in list
			addDeviceDescription( description );
			// piezometer
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 2;
			description.DeviceCode = 1;
			description.DescriptorListName = "Piezometer";
			description.CatologyDeviceName = LocalizerBus.getL("Piezometer");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Piezometer");
			description.MainParameterName = "Pressure";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Pressure", -300.0f, 300.0f, 1.5f );
			description.addParameterError( "Level", -30.6f, 30.6f, 0.15f );
			// add in list
			addDeviceDescription( description );
			// This is a second piezometer with code 2 and wider pressure and level figures. A
			// lookup with an unknown piezometer code falls back to the code 1 entry added above,
			// not to this one.
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 2;
			description.DeviceCode = 2;
			description.DescriptorListName = "Piezometer";
			description.CatologyDeviceName = LocalizerBus.getL("Piezometer");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Piezometer");
			description.MainParameterName = "Pressure";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Pressure", -1000.0f, 1000.0f, 5.0f );
			description.addParameterError( "Level", -102.0f, 102.0f, 0.51f );
			// add in list
			addDeviceDescription( description );
			// crackmeter
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 3;
			description.DeviceCode = 1;
			description.DescriptorListName = "Crackmeter";
			description.CatologyDeviceName = LocalizerBus.getL("Crackmeter");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Crackmeter");
			description.MainParameterName = "Displacement";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Displacement", -100.0f, 100.0f, 0.5f );
			// add in list
			addDeviceDescription( description );
			// thermometer
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 4;
			description.DeviceCode = 1;
			description.DescriptorListName = "Temperature";
			description.CatologyDeviceName = LocalizerBus.getL("Thermometer");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Thermometer");
			description.MainParameterName = "Temperature";
			// Temperature is registered twice, with adjoining ranges of -10 to 80 and -55 to -10,
			// each with its own error figure.
			description.addParameterError( "Temperature", -10.0f, 80.0f, 0.5f );
			description.addParameterError( "Temperature", -55.0f, -10.0f, 2.0f );
			// add in list
			addDeviceDescription( description );
			// hygrometer
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 5;
			description.DeviceCode = 1;
			description.DescriptorListName = "Humidity";
			description.CatologyDeviceName = LocalizerBus.getL("Hygrometer");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Hygrometer");
			description.MainParameterName = "Humidity";
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Humidity", 0.0f, 100.0f, 5.0f );
			// add in list
			addDeviceDescription( description );
			// pressuremeter
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 6;
			description.DeviceCode = 1;
			description.DescriptorListName = "Pressuremeter";
			description.CatologyDeviceName = LocalizerBus.getL("PressureMeter");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("PressureMeter");
			description.MainParameterName = "Pressure";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Pressure", -350.0f, 350.0f, 1.5f );
			// add in list
			addDeviceDescription( description );
			// This is a second pressuremeter with code 2 and a wider pressure range. The code 1
			// entry above stays the fallback for this group and type.
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 6;
			description.DeviceCode = 2;
			description.DescriptorListName = "Pressuremeter";
			description.CatologyDeviceName = LocalizerBus.getL("PressureMeter");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("PressureMeter");
			description.MainParameterName = "Pressure";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Pressure", -750.0f, 750.0f, 3.75f );
			// add in list
			addDeviceDescription( description );
			// inclinometer
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 7;
			description.DeviceCode = 1;
			description.DescriptorListName = "Inclinometer";
			description.CatologyDeviceName = LocalizerBus.getL("Inclinometer");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Inclinometer");
			// The main parameter here is Temperature, while the angle figures are registered
			// separately for X and Y over -10 to 10.
			description.MainParameterName = "Temperature";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 0.5f );
			description.addParameterError( "Angle_X", -10.0f, 10.0f, 0.1f );
			description.addParameterError( "Angle_Y", -10.0f, 10.0f, 0.1f );
			// add in list
			addDeviceDescription( description );
			// load sensor
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 9;
			description.DeviceCode = 1;
			description.DescriptorListName = "LoadSensor";
			description.CatologyDeviceName = LocalizerBus.getL("Loadmeter");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("Loadmeter");
			description.MainParameterName = "Load";
			((CSensorHandbookDescription)description).IsZeroValueWritingEnable = true;
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			description.addParameterError( "Frequency", 0.0f, 4000.0f, 0.1f );
			description.addParameterError( "Load", -100.0f, 100.0f, 0.5f );
			// add in list
			addDeviceDescription( description );
			// This entry gets neither the zero-value flag nor any parameter error figures.
			description = new CSensorHandbookDescription();
			description.DeviceGroup = 1;
			description.DeviceType = 10;
			description.DeviceCode = 1;
			description.DescriptorListName = "LinearShiftSensor";
			description.CatologyDeviceName = LocalizerBus.getL("LinearShiftSensor");
			description.ClassName = "bravobexAlviriaSensor";
			description.DefaultName = LocalizerBus.getL("LinearShiftSensor");
			description.MainParameterName = "Voltage";
			// add in list
			addDeviceDescription( description );
			// datalogger
			description = new CDeviceHandbookDescription();
			// From here entries use the general description class and carry no zero-value flag.
			// Group 2 entries register only a temperature figure.
			description.DeviceGroup = 2;
			description.DeviceType = 1;
			description.DeviceCode = 1;
			description.DescriptorListName = "Object Controller";
			description.CatologyDeviceName = LocalizerBus.getL("VWDataloggerIgla");
			description.ClassName = "bravobexIglaDatalogger";
			description.DefaultName = LocalizerBus.getL("VWDataloggerIgla");
			description.MainParameterName = "ExternalVoltage";
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			// add in list
			addDeviceDescription( description );
			// hedgehog
			description = new CDeviceHandbookDescription();
			description.DeviceGroup = 2;
			description.DeviceType = 2;
			description.DeviceCode = 1;
			description.DescriptorListName = "Object Controller";
			description.CatologyDeviceName = LocalizerBus.getL("Hedgehog");
			description.ClassName = "MELRILIOSpecifiedRegistrator";
			description.DefaultName = LocalizerBus.getL("Hedgehog");
			description.MainParameterName = "ExternalVoltage";
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			// add in list
			addDeviceDescription( description );
			// murena
			description = new CDeviceHandbookDescription();
			description.DeviceGroup = 2;
			// Type 5 is added before type 3. Every group, type and code combination in this group
			// is distinct, so the order does not affect which entry an exact lookup returns.
			description.DeviceType = 5;
			description.DeviceCode = 1;
			description.DescriptorListName = "Object Controller";
			description.CatologyDeviceName = LocalizerBus.getL("Murena");
			description.ClassName = "MELRILIOMurena";
			description.DefaultName = LocalizerBus.getL("Murena");
			description.MainParameterName = "ExternalVoltage";
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			// add in list
			addDeviceDescription( description );
			// langust
			description = new CDeviceHandbookDescription();
			description.DeviceGroup = 2;
			description.DeviceType = 3;
			description.DeviceCode = 1;
			description.DescriptorListName = "Langust";
			description.CatologyDeviceName = LocalizerBus.getL("Langust");
			description.ClassName = "MELRILIOLangust";
			description.DefaultName = LocalizerBus.getL("Langust");
			description.MainParameterName = "ExternalVoltage";
			description.addParameterError( "Temperature", -40.0f, +85.0f, 2.0f );
			// add in list
			addDeviceDescription( description );
			// Coral
			description = new CDeviceHandbookDescription();
			// Group 3 entries set no main parameter and register no error figures.
			description.DeviceGroup = 3;
			description.DeviceType = 2;
			description.DeviceCode = 1;
			description.DescriptorListName = "Host Controller";
			description.CatologyDeviceName = LocalizerBus.getL("Corall");
			description.ClassName = "MELRILIOSpecifiedController";
			description.DefaultName = LocalizerBus.getL("Corall");
			// add in list
			addDeviceDescription( description );
			// Control Platform
			description = new CDeviceHandbookDescription();
			description.DeviceGroup = 3;
			description.DeviceType = 3;
			description.DeviceCode = 1;
			description.DescriptorListName = "ObjectController";
			description.CatologyDeviceName = LocalizerBus.getL("ControlPlatform");
			description.ClassName = "MELRILIOSpecifiedController";
			description.DefaultName = LocalizerBus.getL("ControlPlatform");
			// add in list
			addDeviceDescription( description );
			// data access platform
			description = new CDeviceHandbookDescription();
			// This last entry sets no group, type or code. It keeps whatever values the
			// description class starts with and is matched only by lookups for those values.
			description.DescriptorListName = "DataSource";
			description.CatologyDeviceName = LocalizerBus.getL("DataSource");
			description.ClassName = "MELRILIODataSource";
			description.DefaultName = LocalizerBus.getL("DataSource");
			// add in list
			addDeviceDescription( description );
		}
		// add description
		private void addDeviceDescription( IDeviceHandbookDescription description )
		{
			// Null descriptions, and calls made before initialize creates the list, are ignored
			// without error. Entries are appended in call order, which is the order Find later
			// scans.
			if ( description == null ) return;
			if ( _device_descriptions == null ) return;
			_device_descriptions.Add( description );
		}
		// get description
		private IDeviceHandbookDescription getDeviceDescription( int device_group, int device_type )
		{
			// List.Find returns the first entry with this group and type in insertion order, or
			// null when none matches.
			return _device_descriptions.Find( delegate ( IDeviceHandbookDescription description )
			{
				return description.DeviceGroup == device_group && description.DeviceType == device_type;
			} );
		}
		// get devices description
		private IDeviceHandbookDescription getDeviceDescription( int device_group, int device_type, int device_code )
		{
			// An exact group, type and code match is preferred; otherwise the group/type lookup is
			// used. For example, group 1, type 6, code 9 has no exact entry, so the pressuremeter
			// with code 1 is returned. Group 1, type 8 has no entry at all and yields null.
			IDeviceHandbookDescription description = _device_descriptions.Find( delegate ( IDeviceHandbookDescription item )
			{
				return item.DeviceGroup == device_group && item.DeviceType == device_type && item.DeviceCode == device_code;
			} );
			if ( description == null )
			{
				description = getDeviceDescription( device_group, device_type );
			}
			return description;
		}
	}
}
