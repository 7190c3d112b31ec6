/*
 * Keeps an in-memory catalogue of sensor types, each a named list of parameter descriptors, and
 * answers queries against it by operation code. initialize registers the codes, creates the shared
 * container and fills it with the built-in types, so it must run before execute is called. Code
 * 2055 refills a caller-supplied list with every catalogued type. Code 2304 copies one type's
 * descriptors into a caller's descriptor list, choosing the type by device uid when the query
 * carries one and otherwise by type name. Only these two codes produce any effect on the query.
 */
using System;
using System.Collections.Generic;
using telrara;
using telrara.Buses;
using telrara.Executors;
using bravobex.Adapters;

namespace bravobex.Executors
{
    /// <summary>
    /// Класс управления типами датчиков
    /// </summary>
    public class bravobexSensorTypeExecutor : CExecutor
    {
        /// <summary>
        /// The catalogue shared by every query handler. It stays null until initialize creates it,
        /// so a 2055 query, or a 2304 query that falls back to the name lookup, would dereference
        /// null if it arrived first.
        /// </summary>
        private IParameterDescriptorListContainer _sensor_types = null;

        /// <summary>
        /// Registers every code execute answers: 2304, 2055, 2056, 2090 and 2197.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(2304);
            addOperationCode(2055);
            addOperationCode(2056);
            addOperationCode(2090);
            addOperationCode(2197);
            // The container must exist before createStandartSensorTypes runs, because that method
            // registers every type through _sensor_types.add; swapping these two lines would fail
            // on the first add.
            _sensor_types = new CParameterDescriptorListContainer();
            createStandartSensorTypes();
        }

        /// <summary>
        /// Reports the executor as creatable unconditionally, without checking whether initialize
        /// has run.
        /// </summary>
        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            // A null query is ignored silently. Each branch below returns, so at most one handler
            // runs per query, and a code that matches none of the five falls through with no
            // effect.
            if (query == null) return;
            if (query.OperationCode == 2055)
            {
                getSensorTypes(query);
                return;
            }
            if (query.OperationCode == 2056)
            {
                changeSensorTypes(query);
                return;
            }
            if (query.OperationCode == 2304)
            {
                fillParameterDescriptorList(query);
                return;
            }
            if (query.OperationCode == 2090)
            {
                updateParameterChildObjects(query);
                return;
            }
            if (query.OperationCode == 2197)
            {
                changeSensorValueType(query);
                return;
            }
        }

        /// <summary>
        /// Handles code 2055 and fills a list the caller created. The caller reads the result
        /// through its own reference, because the list is filled in place rather than replaced.
        /// </summary>
        private void getSensorTypes(IQuery query)
        {
            List<IParameterDescriptorList> type_list = query.getParameter<List<IParameterDescriptorList>>("type_list");
            // If the query gives null for "type_list", nothing is written and the caller gets no
            // sign of it.
            if (type_list != null)
            {
                // The list is cleared first, so anything the caller left in it is lost; only the
                // catalogue's lists remain after AddRange.
                type_list.Clear();
                type_list.AddRange(_sensor_types.getLists());
            }
        }

        private void changeSensorTypes(IQuery query)
        {
        }

        /// <summary>
        /// Handles code 2304. It reads the target list and two flags, optionally empties the
        /// target, finds a source type, then adds a fresh copy of each source descriptor whose name
        /// the target does not already hold.
        /// </summary>
        private void fillParameterDescriptorList(IQuery query)
        {
            string type_name = query.getParameter<string>("type_name");
            IParameterDescriptorList descriptor_list = query.getParameter<IParameterDescriptorList>("descriptor_list");
            bool clear_descriptor_list = query.getParameter<bool>("clear_descriptor_list", true);
            // create_parameter_objects is true unless the query explicitly carries the parameter,
            // in which case that value wins even if it is false.
            bool create_parameter_objects = true;
            if (query.isParameterExists("create_parameter_objects"))
            {
                create_parameter_objects = query.getParameter<bool>("create_parameter_objects");
            }
            // Without a target list the method stops before any clearing or lookup, so the query
            // is left untouched.
            if (descriptor_list == null) return;
            // Clearing happens before the source type is looked up, so when no type is found below
            // the target is still left empty (with clearing on) rather than unchanged.
            if (clear_descriptor_list)
            {
                descriptor_list.clear(null);
            }
            IParameterDescriptorList type_list = null;
            // A device uid takes priority over "type_name". The uid branch runs only if the query
            // carries the parameter at all, whatever its value.
            if (query.isParameterExists("device_uid"))
            {
                //получим тип прибора по uid
                string device_uid = query.getParameter<string>("device_uid");
                type_list = GetDataSourceDescriptorList(device_uid);
            }
            // Reached when there was no uid or the uid lookup returned null; type_name is then
            // used. Both lookups failing ends the method at the next check.
            if (type_list == null)
            {
                type_list = _sensor_types.getList(type_name);
            }
            if (type_list == null) return;   
            // The loop walks a new list built from the type's descriptors, so it iterates a fixed
            // snapshot even though descriptor_list is modified inside the loop.
            foreach (var type_parameter in new List<IParameterDescriptor>(type_list.getParameterDescriptors()))
            {
                // Names already present are skipped, so with clearing off the call merges.
                // Example: a target holding only Temperature and the "Vibrating Wire" type gains
                // just Frequency, while its existing Temperature entry keeps its own settings.
                if (descriptor_list.getParameterDescriptor(type_parameter.Name) == null)
                {
                    // A new descriptor is built for each copy so the target never holds the
                    // catalogue's own descriptor object. Only the eight properties set below are
                    // carried over; anything else on the template is left at the new object's
                    // defaults.
                    IParameterDescriptor parameter = new CParameterDescriptor();
                    parameter.Name = type_parameter.Name;
                    parameter.DisplayName = type_parameter.DisplayName;
                    parameter.ParameterType = type_parameter.ParameterType;
                    parameter.DefaultValue = type_parameter.DefaultValue;
                    parameter.Symbol = type_parameter.Symbol;
                    parameter.CalculationScript = type_parameter.CalculationScript;
                    parameter.MeasureUnit = type_parameter.MeasureUnit;
                    parameter.MeasureUnitMultiplier = type_parameter.MeasureUnitMultiplier;
                    // The caller's flag decides whether parameter objects are created here,
                    // whereas the catalogue's templates were all added with false.
                    descriptor_list.addParameter(parameter, create_parameter_objects);
                }
            }
        }


        /// <summary>
        /// Delegates the uid-to-type lookup to CHardwareHelper.GetDescriptorOwner. A null result
        /// makes fillParameterDescriptorList fall back to the type name.
        /// </summary>
        private IParameterDescriptorList GetDataSourceDescriptorList(String uid)
        {
            return CHardwareHelper.GetDescriptorOwner(uid);
        }

        private void updateParameterChildObjects(IQuery query)
        {
        }

        private string getFileName()
        {
            return "";
        }

        /// <summary>
        /// Builds sixteen fixed types, each in the same pattern: create a list, mark it
        /// non-serializable, give it a plain English name, register it, then add its descriptors
        /// with parameter-object creation off. Type names and descriptor Names are literal strings,
        /// while DisplayName and most units go through LocalizerBus.getL.
        /// </summary>
        private void createStandartSensorTypes()
        {
            IParameterDescriptorList type;
            IParameterDescriptor param;

            //VibratingWire
            type = new CParameterDescriptorList();
            // Every built-in type in this method gets IsDescriptorListSerializable set to false.
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Vibrating Wire";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            // Name stays the fixed key "Temperature" while DisplayName is localized; the 2304 copy
            // keeps both, and the duplicate check at 326 compares Name only.
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            // The Celsius unit is a literal string and is not localized, unlike the Frequency and
            // voltage units, which are fetched through LocalizerBus.getL.
            param.MeasureUnit = "°C";
            // false here means no parameter objects are created for catalogue templates; the 2304
            // copy decides that separately.
            type.addParameter(param, false);
            
            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "F";
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            type.addParameter(param, false);

            //Temperature
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Temperature";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            //Humidity
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Humidity";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Humidity";
            param.DisplayName = LocalizerBus.getL("Humidity");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "H";
            param.MeasureUnit = "%";
            type.addParameter(param, false);

            //host controller
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Host Controller";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "ExternalVoltage";
            param.DisplayName = LocalizerBus.getL("ExternalVoltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            // The symbol is built by concatenation, so its text depends on the localized
            // "ExtShort" entry; if getL returned "ext", the symbol would be "Uext".
            string t = "U" + LocalizerBus.getL("ExtShort");
            param.Symbol = t;
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            //Object controller
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Object Controller";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "BatteryVoltage";
            param.DisplayName = LocalizerBus.getL("BatteryVoltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "U";
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "ExternalVoltage";
            param.DisplayName = LocalizerBus.getL("ExternalVoltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            // t is reused from the Host Controller block and recomputed here, so both
            // ExternalVoltage descriptors get their symbol from the same expression.
            t = "U" + LocalizerBus.getL("ExtShort");
            param.Symbol = t;
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            //langust
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Langust";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "BatteryVoltage";
            param.DisplayName = LocalizerBus.getL("BatteryVoltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "U";
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            //Tensiometer
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Tensiometer";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            param.Symbol = "F";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Deformation";
            param.DisplayName = LocalizerBus.getL("Deformation");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            // The symbol comes from a single character literal turned into a string.
            param.Symbol = 'Ɛ'.ToString();
            // The script refers to F, the symbol of this type's Frequency descriptor, and to G and
            // K, which no descriptor in this list defines as a symbol.
            param.CalculationScript = "G*F^2*10^-3*K";
            param.MeasureUnit = "με";
            type.addParameter(param, false);

            //Piezometer
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Piezometer";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "F";
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Pressure";
            param.DisplayName = LocalizerBus.getL("Pressure");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "P";
            param.MeasureUnit = LocalizerBus.getL("PressureMeasureUnit");
            // Uses F from this type's Frequency descriptor together with A and B, which are not
            // symbols of any descriptor here.
            param.CalculationScript = "A*F^4*10^-6+B*F^2*10^-3";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Level";
            param.DisplayName = LocalizerBus.getL("Level");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "h";
            // The Level script is the Pressure script in parentheses multiplied by 0.10197, the
            // same factor stored in MeasureUnitMultiplier just below; changing one without the
            // other leaves the two out of step.
            param.CalculationScript = "(A*F^4*10^-6+B*F^2*10^-3)*0.10197";
            param.MeasureUnit = LocalizerBus.getL("LevelMeasureUnit");
            param.MeasureUnitMultiplier = 0.10197f;
            type.addParameter(param, false);

            //Crackmeter
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Crackmeter";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "F";
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Displacement";
            param.DisplayName = LocalizerBus.getL("Displacement");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "D";
            param.MeasureUnit = LocalizerBus.getL("DisplacementMeasureUnit");
            // The Displacement script text is identical to the Piezometer and Pressuremeter
            // pressure scripts.
            param.CalculationScript = "A*F^4*10^-6+B*F^2*10^-3";
            type.addParameter(param, false);

            //Pressuremeter
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Pressuremeter";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "F";
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Pressure";
            param.DisplayName = LocalizerBus.getL("Pressure");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "P";
            param.MeasureUnit = LocalizerBus.getL("PressureMeasureUnit");
            param.CalculationScript = "A*F^4*10^-6+B*F^2*10^-3";
            type.addParameter(param, false);

            //Inclinometer
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Inclinometer";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Voltage_X";
            param.DisplayName = LocalizerBus.getL("Voltage_X");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "Ux";
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Voltage_Y";
            param.DisplayName = LocalizerBus.getL("Voltage_Y");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "Uy";
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Angle_X";
            param.DisplayName = LocalizerBus.getL("Angle_X");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "X";
            param.MeasureUnit = "°";
            // The Angle scripts use Ux and Uy, the symbols given to Voltage_X and Voltage_Y above,
            // so renaming those symbols would require editing both scripts.
            param.CalculationScript = "Ax*Ux^2*10^6+Bx*Ux*10^3+Cx";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Angle_Y";
            param.DisplayName = LocalizerBus.getL("Angle_Y");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "Y";
            param.MeasureUnit = "°";
            param.CalculationScript = "Ay*Uy^2*10^6+By*Uy*10^3+Cy";
            type.addParameter(param, false);

            //DistanceSensor - Штанговый рейкометр.
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "DistanceSensor";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Voltage";
            param.DisplayName = LocalizerBus.getL("Voltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "U";
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            type.addParameter(param, false);
            // This new descriptor is the one filled in below as Distance; the Voltage descriptor
            // was already added on the line before.
            param = new CParameterDescriptor();

            param.Name = "Distance";
            param.DisplayName = LocalizerBus.getL("Distance");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "L";
            param.MeasureUnit = LocalizerBus.getL("DistanceMeasureUnit");
            // The script uses U, the Voltage symbol of this type, plus Lmax and Lmin, which no
            // descriptor in this list defines as a symbol.
            param.CalculationScript = "(U/249*1000-4)*(Lmax-Lmin)/16+Lmin";
            type.addParameter(param, false);

            //LoadSensor - Датчик нагрузки
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "LoadSensor";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Frequency";
            param.DisplayName = LocalizerBus.getL("Frequency");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.MeasureUnit = LocalizerBus.getL("FrequencyMeasureUnit");
            param.Symbol = "F";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Load";
            param.DisplayName = LocalizerBus.getL("Load");
            param.ParameterType = typeof(float);
            param.DefaultValue = null;
            param.Symbol = "M";
            // Uses F from this type's Frequency descriptor and G, which is not a symbol of any
            // descriptor here.
            param.CalculationScript = "G*F^2*10^-3";
            param.MeasureUnit = LocalizerBus.getL("LoadMeasureUnit");
            type.addParameter(param, false);

            //LinearShiftSensor - Датчик линейных перемещений 
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "LinearShiftSensor";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "Temperature";
            param.DisplayName = LocalizerBus.getL("Temperature");
            param.ParameterType = typeof(float);
            // LinearShiftSensor and ControlPlatform are the only types whose descriptors default
            // to 0.0f; all others default to null.
            param.DefaultValue = 0.0f;
            param.Symbol = "T";
            param.MeasureUnit = "°C";
            type.addParameter(param, false);

            param = new CParameterDescriptor();
            param.Name = "Voltage";
            param.DisplayName = LocalizerBus.getL("Voltage");
            param.ParameterType = typeof(float);
            param.DefaultValue = 0.0f;
            param.MeasureUnit = LocalizerBus.getL("VoltageMeasureUnit");
            param.Symbol = "U";
            type.addParameter(param, false);

            //ControlPlatform - Пункт управления
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "ControlPlatform";
            _sensor_types.add(type);

            param = new CParameterDescriptor();
            param.Name = "LinearShift";
            param.DisplayName = LocalizerBus.getL("LinearShift");
            param.ParameterType = typeof(float);
            param.DefaultValue = 0.0f;
            param.Symbol = "L";
            // The unit is a literal string and is not passed through LocalizerBus.getL.
            param.MeasureUnit = "мм";
            type.addParameter(param, false);

            //Unknown - незарегестрированное устройство
            type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "UnknownSensor";
            // This type has no descriptors, so a 2304 query naming it adds nothing to the target
            // list, though the target is still emptied when clearing is on.
            _sensor_types.add(type);
        }

        /// <summary>
        /// Builds a "Meteo Stantion" type with twenty-eight descriptors through the two helpers
        /// below. Wind_Dir and Hi_Dir are strings and the other twenty-six are floats, none with a
        /// symbol, unit or script.
        /// </summary>
        private void createMeteoStantionSensorType()
        {
            IParameterDescriptorList type = new CParameterDescriptorList();
            type.IsDescriptorListSerializable = false;
            type.DescriptorListName = "Meteo Stantion";
            _sensor_types.add(type);

            addFloatParameter(type, "Temp_Out");
            addFloatParameter(type, "Hi_Temp");
            addFloatParameter(type, "Low_Temp");
            addFloatParameter(type, "Out_Hum");
            addFloatParameter(type, "Dew_Pt");
            addFloatParameter(type, "Wind_Speed");
            addStringParameter(type, "Wind_Dir");
            addFloatParameter(type, "Wind_Run");
            addFloatParameter(type, "Hi_Speed");
            addStringParameter(type, "Hi_Dir");
            addFloatParameter(type, "Wind_Chill");
            addFloatParameter(type, "Heat_Index");
            addFloatParameter(type, "THW_Index");
            addFloatParameter(type, "Bar");
            addFloatParameter(type, "Rain");
            addFloatParameter(type, "Rain_Rate");
            addFloatParameter(type, "Heat_D_D");
            addFloatParameter(type, "Cool_D_D");
            addFloatParameter(type, "In_Temp");
            addFloatParameter(type, "In_Hum");
            addFloatParameter(type, "In_Dew");
            addFloatParameter(type, "In_Heat");
            addFloatParameter(type, "Leaf_Wet_1");
            addFloatParameter(type, "Leaf_Temp_1");
            addFloatParameter(type, "Wind_Samp");
            addFloatParameter(type, "Wind_Tx");
            addFloatParameter(type, "ISS_Recept");
            addFloatParameter(type, "Arc_Int");
        }

        /// <summary>
        /// Adds a float descriptor whose DisplayName is the raw name, not localized, with a null
        /// default and no symbol, unit or script, and without creating a parameter object.
        /// </summary>
        private void addFloatParameter(IParameterDescriptorList type, string name)
        {
            IParameterDescriptor float_param = new CParameterDescriptor();
            float_param.Name = name;
            float_param.DisplayName = float_param.Name;
            float_param.ParameterType = typeof(float);
            float_param.DefaultValue = null;
            type.addParameter(float_param, false);
        }

        /// <summary>
        /// Same as addFloatParameter but typed as String, with an empty string rather than null as
        /// the default value.
        /// </summary>
        private void addStringParameter(IParameterDescriptorList type, string name)
        {
            IParameterDescriptor string_param = new CParameterDescriptor();
            string_param.Name = name;
            string_param.DisplayName = string_param.Name;
            string_param.ParameterType = typeof(String);
            string_param.DefaultValue = "";
            type.addParameter(string_param, false);
        }

        private void changeSensorValueType(IQuery query)
        {
        }
    }
}
