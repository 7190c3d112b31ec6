/*
 * Handles model-level queries: creating objects by class name, starting a new project, clearing
 * and filling the model, and reading or moving the cursor. initialize creates and initializes the
 * CObjectFactory before registering any codes, so the factory is ready for the first createObject.
 * createDefaultObjects sends its own CREATE_OBJECT queries over the message bus and reads the
 * Object parameter from those same query instances. It therefore relies on a handler of that query
 * filling them in during the send. newProject chains several of these steps in a fixed order.
 */
using System;
using telrara.Model;
using telrara.Buses;
using telrara.Objects;
using System.Windows;

namespace telrara.Executors
{
    public class telraraModelRoutinsExecutor : CExecutor
    { // telraraModelRoutinsExecutor
        /// <summary>
        /// Created once in initialize and used by every createObject query.
        /// </summary>
        private CObjectFactory _objectFactory;

        public override void initialize()
        { // override
            base.initialize();
            _objectFactory = new CObjectFactory();
            _objectFactory.initialize();
            addOperationCode(1);
            addOperationCode(2);
            addOperationCode(3);
            addOperationCode(4);
            addOperationCode(10);
            addOperationCode(11);
            addOperationCode(16);
            addOperationCode(20);
            addOperationCode(25);
        }

        public override bool isCreatable()
        {
            return true;
        }

        //-------------------------------------------------------------------------
        public override void execute(IQuery query)
        { // override
            if(query==null)
                return;
            int operationCode = query.OperationCode;
            switch(operationCode) {
                case 1:
                    createObject(query);
                    break;
                case 2:
                    newProject(query);
                    break;
                case 3:
                    clearModel(query);
                    break;
                case 4:
                    createDefaultObjects(query);
                    break;
                case 10:
                    setCurrentObject(query);
                    break;
                case 11:
                    getCurrentObject(query);
                    break;
                case 16:
                    restorePointers(query);
                    break;
                case 20:
                    executeAfterLoad(query);
                    break;
                case 25:
                    setCursorToDefaultObject(query);
                    break;
            }
            return;
        }

        private void createObject(telrara.Executors.IQuery query)
        {
            // The factory's result for ClassName, which defaults to an empty string, is written
            // back into the query as Object.
            query.setParameter("Object", _objectFactory.createObject(query.getParameter<string>("ClassName", string.Empty)));
        }

        private void newProject(telrara.Executors.IQuery query)
        {
            // The new project has no file yet and none of the previous project's records, so a save
            // asks for a new file instead of writing over the previous one.
            ParameterBus.setParameter("ProjectFileName", string.Empty);
            ParameterBus.setParameter("ProjectName", string.Empty);
            // Records are removed through the bus before the model is cleared and rebuilt, so
            // nothing from the previous project remains when the new defaults appear.
            MessageBus.sendQuery((int)telrara.Info.QueryCode.REMOVE_ALL_RECORDS);
            clearModel(query);
            createDefaultObjects(query);
            // Sent only after the default objects exist, so listeners receive the rebuilt model.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.NEW_PROJECT, _model);
            // The tree and the title show the new project, as after opening one.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
            // The cursor change is queued on the dispatcher; the changed flag below is cleared
            // right after it is queued.
            setCursorToDefaultObject(query);
            // An untouched new project has no changes to save, as after opening one.
            ParameterBus.setParameter("IsModelChanged", false);
        }

        private void clearModel(telrara.Executors.IQuery query)
        { // clearModel
            _model.clear();
        }

        /// <summary>
        /// Creates one object per default class name, in the order CModel returns them. Each new
        /// object is given a parent derived from the object created just before it through
        /// castToParent, and the first one receives castToParent(null).
        /// </summary>
        private void createDefaultObjects(telrara.Executors.IQuery query)
        {
            telrara.Objects.IObject prevObject = null;
            foreach (string defClassName in CModel.getDefaultObjectClassNames())
            {
                IQuery newQuery = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT, "ClassName", defClassName);
                MessageBus.sendMessage((int)telrara.Info.MessageCode.QUERY, newQuery);
                IObject newObject = newQuery.getParameter<IObject>("Object");

                if (newObject != null)
                {
                    IObject parent = newObject.castToParent(prevObject);
                    newObject.setParent(parent);
                }

                // A failed creation leaves prevObject null, so the next object is parented as if
                // it were the first.
                prevObject = newObject;
            }
        }

        private void setCurrentObject(telrara.Executors.IQuery query)
        {
            telrara.Objects.IObject obj = query.getParameter<IObject>("Object");
            // The object is assigned exactly as received, null included.
            _model.Cursor.Object = obj;
        }

        private void getCurrentObject(telrara.Executors.IQuery query)
        {
            telrara.Objects.IObject obj = _model.Cursor.Object;
            query.setParameter("Object", obj);
        }

        private void restorePointers(telrara.Executors.IQuery query)
        {
            _model.restorePointers();
        }

        private void executeAfterLoad(telrara.Executors.IQuery query)
        {
            _model.executeAfterLoad();
        }

        private void setCursorToDefaultObject(telrara.Executors.IQuery query)
        {
            // When no object reports isDefaultSelectedObject, the cursor is left unchanged.
            IObject defaultObject = _model.getObjectPredicate(obj => obj.isDefaultSelectedObject());
            if (defaultObject != null)
            {
                Window mainWindow = ParameterBus.getParameter<Window>("MainWindow", null);
                // BeginInvoke posts the change to the main window's dispatcher and returns at
                // once, so the cursor moves only after the current work on that thread has
                // finished.
                mainWindow.Dispatcher.BeginInvoke(new Action<telrara.Objects.IObject>(setCursorToDefaultObject), defaultObject);
            }
        }

        /// <summary>
        /// Dispatcher target for the posted call; it runs on the UI thread and sets the cursor
        /// directly.
        /// </summary>
        private void setCursorToDefaultObject(telrara.Objects.IObject defaultObject)
        {
            _model.Cursor.Object = defaultObject;
        }
    } // telraraModelRoutinsExecutor
}
