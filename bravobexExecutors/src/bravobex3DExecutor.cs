/*
 * Keeps the mesh objects under the first 3D model manager in step with the manager's current WPF
 * 3D scene, and removes them on request. An update walks the Model3DGroup tree depth-first and,
 * for each named leaf model, finds or creates a mesh child of the manager and links it to that
 * model, then asks all views to refresh. The two hide operations gather mesh children of the
 * manager and remove them with one DELETE_OBJECT query sent over the message bus with the
 * confirmation dialog turned off. Each operation looks up the manager again in the shared _model,
 * and does nothing if there is none.
 */
using System;
using System.Collections.Generic;
//---      
using telrara.Executors;
using telrara.Buses;
using telrara.Objects;
//---
using bravobex.Objects;
//---
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using HelixToolkit;
using HelixToolkit.Wpf;


namespace bravobex.Executors
{
    public class bravobex3DExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            //---
            addOperationCode((int)bravobex.Info.BRAVOBEXQueryCode.UPDATE_3D_MESHES);
            addOperationCode((int)bravobex.Info.BRAVOBEXQueryCode.HIDE_UNUSED_MESHES);
            addOperationCode((int)bravobex.Info.BRAVOBEXQueryCode.HIDE_ALL_MESHES);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or a code not registered in initialize, falls through and does nothing.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null) return;
            switch(query.OperationCode)
            {
                case (int)bravobex.Info.BRAVOBEXQueryCode.UPDATE_3D_MESHES:
                    {
                        update3DMeshes(query);
                        break;
                    }
                case (int)bravobex.Info.BRAVOBEXQueryCode.HIDE_UNUSED_MESHES:
                    {
                        hideUnusedMeshes(query);
                        break;
                    }
                case (int)bravobex.Info.BRAVOBEXQueryCode.HIDE_ALL_MESHES:
                    {
                        hideAllMeshes(query);
                        break;
                    }


            }

        }

        /// <summary>
        /// Returns silently when there is no manager or no current model; CreateIfNoExists defaults
        /// to true when the query does not carry it.
        /// </summary>
        private void update3DMeshes(IQuery query)
        {
            bravobex.Objects.I3dModelManager manager = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (manager == null) return;
            Model3D model3d = manager.Current3DModel;
            if (model3d == null) return;
            bool createIfNoExists = query.getParameter<bool>("CreateIfNoExists", true);
            //----
            Model3DGroup group3d = model3d as Model3DGroup;
            updateMeshObjects(manager, group3d, createIfNoExists);
            //--
           
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>
        /// Nested groups recurse and every other child goes to updateOrCreateMesh, so only leaf
        /// models ever get mesh objects, never the groups themselves.
        /// </summary>
        private void updateMeshObjects(I3dModelManager manager, Model3DGroup modelGroup, bool createIfNoExists)
        {
            if (modelGroup == null) return;
            foreach(Model3D model in modelGroup.Children)
            {
                if (model is Model3DGroup)
                {
                    updateMeshObjects(manager, model as Model3DGroup, createIfNoExists);
                }
                else
                {
                    updateOrCreateMesh(manager, model, createIfNoExists);
                }
            }
        }

        private void updateOrCreateMesh(I3dModelManager manager, Model3D model, bool createIfNoExists)
        {
            // The name comes from the HelixToolkit attached Name property; models without one are
            // skipped and never matched.
            string meshName = AttachedProperties.GetName(model);
            if (meshName == null) return;
            I3DModelMesh mesh = manager.getChildCast<I3DModelMesh>(x=>x.getName() == meshName);
            if (mesh == null && createIfNoExists)
            {
                // With a non-blank MeshNamePattern, only names starting with it may create a new
                // mesh, e.g. pattern "Pump" admits "Pump_01" but not "Valve_01"; a mesh found by
                // name is relinked whatever its name.
                if (!string.IsNullOrWhiteSpace(manager.MeshNamePattern))
                {
                    if (!meshName.StartsWith(manager.MeshNamePattern)) return;
                }
                // Creation goes through the message bus, and the new object is read back from the
                // query's "Object" parameter; if it stays null the model is skipped.
                CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT, "ClassName", "bravobex3DModelMesh");
                MessageBus.sendQuery(query);
                mesh = query.getParameter<I3DModelMesh>("Object", null);
                
            }
            if (mesh == null) return;
            // Parent, name and linked model are all assigned while change notification is off, and
            // it is switched back on only after the last of them.
            mesh.IsChangeNotificationEnabled = false;
            mesh.setParent(manager);
            if(!string.IsNullOrWhiteSpace(meshName))
                mesh.setName(meshName);
            mesh.LinkedModel = model;
            mesh.IsChangeNotificationEnabled = true;
        }
        /// <summary>
        /// Every mesh below the manager that has no children goes into one DELETE_OBJECT query,
        /// with no confirmation dialog, followed by a refresh of all views.
        /// </summary>
        public void hideUnusedMeshes(IQuery query)
        {
            bravobex.Objects.I3dModelManager manager = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (manager == null) return;
            List<IObject> hiddenObjects = new List<IObject>();
            List<I3DModelMesh> allMeshes = new List<I3DModelMesh>();
            manager.getAllChildsCast<I3DModelMesh>(allMeshes);
            for(int i=0;i<allMeshes.Count;i++)
            {
                I3DModelMesh mesh = allMeshes[i];
                if(mesh.getChildCount() == 0)
                {
                    hiddenObjects.Add(mesh);
                }    
            }
            CQuery qr = new CQuery((int)telrara.Info.QueryCode.DELETE_OBJECT);
            qr.setParameter("Objects", hiddenObjects);
            qr.setParameter("IsShowQueryDialog", false);
            MessageBus.sendQuery(qr);
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, null);
        }
        /// <summary>
        /// Unlike hideUnusedMeshes, every mesh is taken regardless of children, and no view refresh
        /// is sent afterwards.
        /// </summary>
        public void hideAllMeshes(IQuery query)
        {
            bravobex.Objects.I3dModelManager manager = _model.getFirstObject<bravobex.Objects.I3dModelManager>() as bravobex.Objects.I3dModelManager;
            if (manager == null) return;
            List<IObject> hiddenObjects = new List<IObject>();
            List<I3DModelMesh> allMeshes = new List<I3DModelMesh>();
            manager.getAllChildsCast<I3DModelMesh>(allMeshes);
            for(int i=0;i<allMeshes.Count;i++)
            {
                I3DModelMesh mesh = allMeshes[i];
                   hiddenObjects.Add(mesh);  
            }
  
            CQuery qr = new CQuery((int)telrara.Info.QueryCode.DELETE_OBJECT);
            qr.setParameter("Objects", hiddenObjects);
            qr.setParameter("IsShowQueryDialog", false);
            MessageBus.sendQuery(qr);
           
  
        }
    }
}
