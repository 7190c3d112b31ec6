/*
 * Fills the object tree's context menu, passed in the query's "Menu" parameter, with items chosen
 * by the interfaces of the object under the model cursor. The menu is cleared first and stays
 * empty when the file is locked or nothing is selected. Otherwise every matching interface check
 * adds its items in the written order, and a Delete item comes last when allowed. Most handlers
 * only send EXECUTE_INSTRUMENT_FUNCTION with an instrument name, or a query or message, on the
 * bus. The sensor, convertor and mesh submenus keep their target object in each item's Tag and
 * link it to the selection directly. Handlers that need the selection read the model cursor at
 * click time, not when the menu was built.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using bravobex.Adapters;
using bravobex.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ISensor = bravobex.Objects.ISensor;

namespace bravobex.Executors
{
    /// <summary>
    /// Создает контекстное меню для дерева объектов
    /// </summary>
    public class bravobexObjectTreeContextMenuExecutor : CExecutor
    {
        public bravobexObjectTreeContextMenuExecutor()
        {
        }

        public override void initialize()
        {
            base.initialize();

            addOperationCode((int)bravobex.Info.BRAVOBEXQueryCode.CREATE_OBJECT_TREE_CONTEXT_MENU);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or any code other than CREATE_OBJECT_TREE_CONTEXT_MENU, is ignored.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            int op_code = query.OperationCode;

            switch (op_code)
            {
                case (int)bravobex.Info.BRAVOBEXQueryCode.CREATE_OBJECT_TREE_CONTEXT_MENU:
                    createObjectTreeContextMenu(query);
                    break;

                default:
                    break;
            }
        }

        private void createObjectTreeContextMenu(IQuery query)
        {
            // Without a menu object there is nothing to fill, so nothing is changed.
            ContextMenu menu = query.getParameter<ContextMenu>("Menu", null);
            if (menu == null)
                return;

            // Clearing before the lock and selection checks means a locked file or an empty
            // selection leaves an empty menu, not the items from the previous opening.
            menu.Items.Clear();

           // IsFileLocked defaults to false when the parameter is absent, so the menu is built
           // unless a lock has been set.
           if (ParameterBus.getParameter<bool>("IsFileLocked", false))
                return;

            IObject current_object = _model.Cursor.Object;
            if (current_object == null)
                return;

            // These are independent ifs, not else-ifs, so an object implementing several
            // interfaces collects every matching group; a software host, for example, gets
            // AddIglaDatalogger followed by its start/stop and log items.
            if (current_object is ISoftwareHost)
                addMenuItem(menu, "AddIglaDatalogger", onAddIglaDatalogger, "pack://application:,,,/CSViewer;component/Images/Controller.png");

            if (current_object is IRegistratorManager)
            {
                addMenuItem(menu, "AddRegistrator", onAddRegistrator, "pack://application:,,,/CSViewer;component/Images/Controller.png");
                addMenuItem(menu, "ExportTopology", onExportTopology);
            }

            if (current_object is ISoftwareHost)
                addSoftwareHostItems(current_object as ISoftwareHost, menu);

            if (current_object is IObjectControllerBase)
                addMenuItem(menu, "ImportData", onImportData, "pack://application:,,,/CSViewer;component/Images/ImportData.png");

            if (current_object is IRegistrator)
            {
                addMenuItem(menu, "ImportData", onImportData, "pack://application:,,,/CSViewer;component/Images/ImportData.png");
                addMenuItem(menu, "ImportFTPData", onImportDataFTP, "pack://application:,,,/CSViewer;component/Images/ImportFTP.png");
                addMenuItem(menu, "SetTime", onSetTime);
                addMenuItem(menu, "ExportTopology", onExportTopology);
            }

            if (current_object is IAnaliticManager)
            {
                addMenuItem(menu, "AddPolynomConvertor", onAddPolynom, "pack://application:,,,/CSViewer;component/Images/DataConverter.png");
                addMenuItem(menu, "AddFormulaConvertor", onAddFormula, "pack://application:,,,/CSViewer;component/Images/DataConverter.png");
                addMenuItem(menu, "AddDeformationConvertor", onAddDeformation, "pack://application:,,,/CSViewer;component/Images/DataConverter.png");
                addMenuItem(menu, "AddTensionConvertor", onAddTension, "pack://application:,,,/CSViewer;component/Images/DataConverter.png");
                addMenuItem(menu, "AddDistanceConvertor", onAddDistance, "pack://application:,,,/CSViewer;component/Images/DataConverter.png");
            }

            if (current_object is I3dModelManager)
            {
                addMenuItem(menu, "UpdateMeshes", onUpdateMeshes);
                addMenuItem(menu, "HideUnusedMeshes", onHideUnusedMeshes);
            }

            if (current_object is IDataConvertor)
                addConvertorItems(menu);

            if (current_object is ISensor)
                addSensorItems(menu);

            if (current_object is I3DModelMesh)
                addMeshItems(menu);

            // Added after all the type-specific groups, so when Delete appears it is the last
            // entry.
            addDeleteItem(menu);
        }

        private void addSoftwareHostItems(ISoftwareHost currentObject, ContextMenu menu)
        {
            if (currentObject == null)
                return;

            // The Start/Stop choice follows whether a non-null "pan_descriptor" is on
            // ParameterBus, the same parameter the host executor turns into the PAN line-state
            // text, so Stop is offered only while a descriptor is present.
            CPANDescriptor pan_desriptor = null;
            if (ParameterBus.isParameterExists("pan_descriptor"))
                pan_desriptor = ParameterBus.getParameter<CPANDescriptor>("pan_descriptor");

            if (pan_desriptor != null)
                addMenuItem(menu, "StopZigBeeHost", onStopZigBeeHost);
            else
                addMenuItem(menu, "StartZigBeeHost", onStartZigBeeHost);

            addMenuItem(menu, "COMPortLog", onComPortLog);
            addMenuItem(menu, "HardwareMessagesLog", onHardwareMessagesLog);
        }

        /// <summary>
        /// Lists every sensor in the model under one AddSensor submenu. The chosen sensor travels
        /// in the item's Tag to onAddSensorClick, which adds it to the selected convertor. With no
        /// sensors the submenu is left out.
        /// </summary>
        private void addConvertorItems(ContextMenu menu)
        {
            List<ISensor> objs = _model.getObjectsCast<ISensor>();

            if (objs.Count() > 0)
            {
                MenuItem main_item = new MenuItem();
                main_item.Header = LocalizerBus.getL("AddSensor");

                menu.Items.Add(main_item);

                foreach (ISensor obj in objs)
                {
                    MenuItem item = new MenuItem();
                    item.Header = obj.getName();
                    item.Tag = obj;
                    item.Click += onAddSensorClick;

                    main_item.Items.Add(item);
                }
            }
        }

        private void addSensorItems(ContextMenu menu)
        {
            ISensor current_object = _model.Cursor.Object as ISensor;

            addMenuItem(menu, "ImportDataForSensor", onImportDataForSensor);

            List<ISensor> objs = _model.getObjectsCast<ISensor>();

            // The count includes the selected sensor, which the loop skips, so when that sensor is
            // the only one the CopyDataFromSensor submenu is added with no entries.
            if (objs.Count() > 0)
            {
                MenuItem main_item = new MenuItem();
                main_item.Header = LocalizerBus.getL("CopyDataFromSensor");
                menu.Items.Add(main_item);

                foreach (ISensor obj in objs)
                {
                    if (current_object == obj)
                        continue;

                    MenuItem item = new MenuItem();
                    item.Header = obj.getName();
                    item.Tag = obj;
                    item.Click += onCopyDataClick;

                    main_item.Items.Add(item);
                }
            }

            addMenuItem(menu, "RemoveData", onRemoveData);

            // The label is the opposite of the current IsInEditMode state, so the single item
            // toggles it.
            if (current_object != null)
            {
                if (current_object.IsInEditMode)
                    addMenuItem(menu, "DisableEditMode", onDisableEditMode);
                else
                    addMenuItem(menu, "EnableEditMode", onEnableEditMode);
            }
        }

        /// <summary>
        /// Clears edit mode on the current selection, whatever its type, and refreshes the property
        /// view to show the change; onEnableEditMode is its mirror.
        /// </summary>
        private void onDisableEditMode(object sender, RoutedEventArgs e)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object != null)
            {
                current_object.IsInEditMode = false;
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, current_object);
            }
        }

        private void onEnableEditMode(object sender, RoutedEventArgs e)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object != null)
            {
                current_object.IsInEditMode = true;
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, current_object);
            }
        }

        /// <summary>
        /// These handlers only start named instruments through EXECUTE_INSTRUMENT_FUNCTION; the instruments act on
        /// the current selection.
        /// </summary>
        private void onRemoveData(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexRemoveDataInstrument");
        }

        private void onImportDataForSensor(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexImportDataForSensorInstrument");
        }

        /// <summary>
        /// For a registrator manager, which also offers this item, the cast gives null and the
        /// query carries null under "Registrator".
        /// </summary>
        private void onExportTopology(object sender, RoutedEventArgs e)
        {
            IRegistrator registrator = _model.Cursor.Object as IRegistrator;
            IQuery q_export_topology = new CQuery((int)bravobex.Info.BRAVOBEXQueryCode.EXPORT_STRUCTURE_TO_FTP, "Registrator", registrator);
            MessageBus.sendQuery(q_export_topology);
        }

        /// <summary>
        /// Offers sensors and convertors as two submenus for the selected mesh; both route to
        /// onAddObjectToMeshClick, which adds the Tag object to the mesh's data sources. Each
        /// submenu appears only when the model holds at least one object of that kind.
        /// </summary>
        private void addMeshItems(ContextMenu menu)
        {
            List<ISensor> objs = _model.getObjectsCast<ISensor>();
            if (objs.Count() > 0)
            {
                MenuItem main_item = new MenuItem();
                main_item.Header = LocalizerBus.getL("AddSensor");
                menu.Items.Add(main_item);

                foreach (ISensor obj in objs)
                {
                    MenuItem item = new MenuItem();
                    item.Header = obj.getName();
                    item.Tag = obj;
                    item.Click += onAddObjectToMeshClick;

                    main_item.Items.Add(item);
                }
            }

            List<IDataConvertor> objs2 = _model.getObjectsCast<IDataConvertor>();
            if (objs2.Count() > 0)
            {
                MenuItem main_item = new MenuItem();
                main_item.Header = LocalizerBus.getL("AddConvertor");
                menu.Items.Add(main_item);

                foreach (IDataConvertor obj in objs2)
                {
                    MenuItem item = new MenuItem();
                    item.Header = obj.getName();
                    item.Tag = obj;
                    item.Click += onAddObjectToMeshClick;

                    main_item.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns silently when nothing is selected, when the sender is not a MenuItem, or when
        /// the selection is not a convertor. After addDataSource the tree view is refreshed so the
        /// new source shows under the convertor.
        /// </summary>
        private void onAddSensorClick(object sender, RoutedEventArgs e)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object == null)
                return;

            MenuItem item = sender as MenuItem;
            if (item == null)
                return;

            IObject obj = item.Tag as IObject;
            IDataConvertor convertor = current_object as IDataConvertor;
            if (convertor == null)
                return;

            convertor.addDataSource(obj);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
        }

        /// <summary>
        /// Same flow as onAddSensorClick but for the selected mesh, so this one handler serves both
        /// the sensor and the convertor submenus.
        /// </summary>
        private void onAddObjectToMeshClick(object sender, RoutedEventArgs e)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object == null)
                return;

            MenuItem item = sender as MenuItem;
            if (item == null)
                return;

            IObject obj = item.Tag as IObject;
            I3DModelMesh mesh = current_object as I3DModelMesh;
            if (mesh == null)
                return;

            mesh.addDataSource(obj);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_TREE_VIEW, null);
        }

        /// <summary>
        /// Copies measurements from the sensor held in the item's Tag into the selected object,
        /// matched by their data source IDs. LONG_OPERATION_FINISHED is sent once the query has
        /// returned; nothing listens to it.
        /// </summary>
        private void onCopyDataClick(object sender, RoutedEventArgs e)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object == null)
                return;

            MenuItem item = sender as MenuItem;
            if (item == null)
                return;

            IObject source = item.Tag as IObject;
            if (source == null)
                return;

            IFindFilter filter = new CFindFilter("sensors", source.getDataSourceID());
            filter.DestinationID = current_object.getDataSourceID();

            MessageBus.sendQuery(new CQuery((int)telrara.Info.QueryCode.COPY_RECORDS, "Filter", filter));
            MessageBus.sendMessage((int)MELRILIOMessageCode.LONG_OPERATION_FINISHED, null);
        }

        private void onUpdateMeshes(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexUpdateMeshesInstrument");
        }

        /// <summary>
        /// Unlike the instrument handlers, this sends the HIDE_UNUSED_MESHES query directly, with
        /// no parameters.
        /// </summary>
        private void onHideUnusedMeshes(object sender, RoutedEventArgs e)
        {
            MessageBus.sendQuery((int)bravobex.Info.BRAVOBEXQueryCode.HIDE_UNUSED_MESHES);
        }

        private void onAddRegistrator(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddRegistratorInstrument");
        }

        private void onAddIglaDatalogger(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddIglaDataloggerInstrument");
        }

        private void onImportData(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexImportDataInstrument");
        }

        private void onImportDataFTP(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexImportFTPDataInstrument");
        }

        private void onSetTime(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexSetTimeInstrument");
        }

        private void onAddPolynom(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddPolynomConvertorInstrument");
        }

        private void onAddFormula(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddConvertorInstrument");
        }

        private void onAddDeformation(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddDeformationConvertorInstrument");
        }

        private void onAddTension(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddTensionConvertorInstrument");
        }

        private void onAddDistance(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexAddDistanceConvertorInstrument");
        }

        private void onStartZigBeeHost(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexStartHostInstrument");
        }

        private void onStopZigBeeHost(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)telrara.Info.MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "bravobexStopHostInstrument");
        }

        /// <summary>
        /// Opens the COM-port log through a message rather than an instrument; the next handler
        /// does the same for the hardware message log.
        /// </summary>
        private void onComPortLog(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)bravobex.Info.BRAVOBEXMessageCode.SHOW_COM_PORT_LOG, null);
        }

        private void onHardwareMessagesLog(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)bravobex.Info.BRAVOBEXMessageCode.SHOW_HARDWARE_MESSAGE_LOG, null);
        }

        /// <summary>
        /// Delete is offered only when the selection reports isCanBeDeleted. A CGroupObject also
        /// needs at least one deletable child, so an empty group, or one whose children all refuse,
        /// gets no Delete item.
        /// </summary>
        private void addDeleteItem(ContextMenu menu)
        {
            IObject current_object = _model.Cursor.Object;
            if (current_object == null)
                return;

            if (!current_object.isCanBeDeleted())
                return;

            if (current_object is CGroupObject)
            {
                if (!(current_object as CGroupObject).getObjects().Any(o => (o.isCanBeDeleted() == true)))
                    return;
            }

            MenuItem item = new MenuItem();
            item.Header = LocalizerBus.getL("Delete");
            item.Tag = current_object;
            item.Click += onDeleteItemClick;
            item.Icon = getIcon("pack://application:,,,/CSViewer;component/Images/Delete.png");
            // In WPF, InputGestureText is only the shortcut text shown beside the header; it does
            // not bind the Delete key.
            item.InputGestureText = "Delete";

            menu.Items.Add(item);
        }

        /// <summary>
        /// The Tag set above is not read; the current selection goes to the delete executor
        /// (query 12), which asks first and then moves the cursor to what remains.
        /// </summary>
        private void onDeleteItemClick(object sender, RoutedEventArgs e)
        {
            IQuery query = new CQuery((int)telrara.Info.QueryCode.DELETE_OBJECT, "Object", _model.Cursor.Object);
            query.setParameter("IsShowQueryDialog", true);
            query.setParameter("IsChangeCursorAfterDeleting", true);
            MessageBus.sendQuery(query);
        }

        /// <summary>
        /// The header argument is a localization key resolved through LocalizerBus.getL. The
        /// handler is wrapped in a lambda because Click expects a RoutedEventHandler, and an Action
        /// with the same signature cannot be assigned to it directly. A blank iconPath or
        /// inputGestureText leaves that property unset, and Tag is null unless obj is given.
        /// </summary>
        private MenuItem addMenuItem(ContextMenu menu, string header, Action<object, RoutedEventArgs> handler, string iconPath = "", IObject obj = null, string inputGestureText = "")
        {
            MenuItem item = new MenuItem();
            item.Header = LocalizerBus.getL(header);
            item.Tag = obj;
            item.Click += (s, a) => handler(s, a);
            if (!string.IsNullOrWhiteSpace(iconPath))
                item.Icon = getIcon(iconPath);
            if (!string.IsNullOrWhiteSpace(inputGestureText))
                item.InputGestureText = inputGestureText;

            menu.Items.Add(item);

            return item;
        }

        /// <summary>
        /// Loads the pack URI into a 15×15 image with a 1-unit margin. Any exception while building
        /// it, such as from a malformed URI or a missing resource, returns null, and the item is
        /// then shown without an icon.
        /// </summary>
        private Image getIcon(string path)
        {
            try
            {
                Image image = new System.Windows.Controls.Image();
                BitmapImage bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.UriSource = new Uri(path);
                bimg.EndInit();
                image.Source = bimg;
                image.Height = 15;
                image.Width = 15;
                image.Margin = new Thickness(1.0);

                return image;
            }
            catch { return null; }
        }
    }
}
