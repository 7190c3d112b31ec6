/*
 * Shows the bravobex object hierarchy as a tree and handles drag and drop within it. Dragging is
 * allowed for sensors, data sources and data convertors, and both drag and drop are refused while
 * the IsFileLocked parameter is true. A sensor dropped on a convertor, or a sensor or convertor
 * dropped on a 3D model mesh, is added to the target as a data source. Any other drop between
 * siblings of one parent moves the source next to the target in the Order numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using telrara;
using telrara.Buses;
using telrara.Controls;
using telrara.Objects;
using telrara.Views;
using telrara.Views.TreeView;
using bravobex.Objects;
using bravobex;

namespace bravobex.Views
{
	public class velviLorTreeView : CTreeView
	{
		public override void initialize()
		{
			base.initialize();

			base.addComponentName("trvObjects");
			base.setCreateContextMenuQueryCode((int)bravobex.Info.BRAVOBEXQueryCode.CREATE_OBJECT_TREE_CONTEXT_MENU);
			base.addClassName("bravobexRegistrator");
			base.addClassName("bravobexRegistratorManager");
			base.addClassName("bravobexChannel");
			base.addClassName("bravobexSensor");
			base.addClassName("bravobexAnaliticManager");
			base.addClassName("bravobexDataConvertor");
			base.addClassName("bravobexPolynomDataConvertor");
			base.addClassName("bravobexDeformationDataConvertor");
			base.addClassName("bravobexTensionDataConvertor");
			base.addClassName("bravobexDistanceDataConvertor");
			base.addClassName("bravobexDataSource");
			base.addClassName("bravobex3DModelManager");
			base.addClassName("bravobex3DModelMesh");
			base.addClassName("bravobexZigBeeHost");
			base.addClassName("bravobexIglaDatalogger");
			base.addClassName("bravobexAlviriaSensor");
		}

		#region IAnlManager_ members
		public override bool isCreatable()
		{
			return true;
		}
		#endregion IAnlManager_ members

		protected override bool CanDragObject(object drag_object)
		{
			// A missing IsFileLocked parameter counts as unlocked.
			if (ParameterBus.getParameter<bool>("IsFileLocked", false) == true)
				return false;

			if (drag_object is ISensor || drag_object is IDataSource || drag_object is IDataConvertor)
				return true;
			else
				return false;
		}

		protected override void onTrvDrop(object sender, DragEventArgs e)
		{
			if (ParameterBus.getParameter<bool>("IsFileLocked", false) == true)
				return;

			// Base drop handling runs first, and the linking and reordering below follow it.
			base.onTrvDrop(sender, e);

			IObject objSource = e.Data.GetData("telraraObjectFormat") as IObject;
			if (objSource == null)
				return;

			TreeViewItem itemDest = e.Source as TreeViewItem;
			if (itemDest == null)
				return;

			IObject objDest = itemDest.Tag as IObject;
			if (objDest == null)
				return;

			// Dropping an object on itself changes nothing.
			if (objSource == objDest)
				return;

			if (objSource is ISensor && (objDest is IDataConvertor))
			{
				IDataConvertor chDest = objDest as IDataConvertor;
				if (chDest != null)
				{
					chDest.addDataSource(objSource);
					update();
					return;
				}
			}
			else if (objSource is ISensor || objSource is IDataConvertor)
			{
				if (objDest is I3DModelMesh)
				{
					I3DModelMesh meshDest = objDest as I3DModelMesh;
					if (meshDest != null)
					{
						meshDest.addDataSource(objSource);
						update();
						return;
					}
				}
			}

			// Reached when neither link case applied, for example when a sensor is dropped on
			// another sensor.
			if (objDest.getParent() == objSource.getParent())
			{
				IOrderedObject src = objSource as IOrderedObject;
				IOrderedObject des = objDest as IOrderedObject;
				if (src != null && objDest != null)
				{
					List<IOrderedObject> receiverObjects = objSource.getParent().getChildsCast<IOrderedObject>();
					// Siblings are sorted by Order, with ties broken by name. They are then
					// renumbered from 1, with the source skipped and reinserted beside the
					// destination.
					receiverObjects.Sort((x, y) => { if (x.Order == y.Order) return x.getName().CompareTo(y.getName()); else return x.Order.CompareTo(y.Order); });
					int order = 1;
					for (int i = 0; i < receiverObjects.Count; i++)
					{
						IOrderedObject obj = receiverObjects[i];
						if (obj == src)
							continue;
						else if (obj == des)
						{
							// Moving up puts the source before the destination, and moving down
							// puts it after. For example, with siblings A1 B2 C3 D4, dropping D on
							// B gives A1 D2 B3 C4, and dropping A on C gives B1 C2 A3 D4.
							if (src.Order > obj.Order)
							{
								src.Order = order++;
								obj.Order = order++;
							}
							else
							{
								obj.Order = order++;
								src.Order = order++;
							}
						}
						else
						{
							obj.Order = order;
							++order;
						}
					}
				}

				update();
			}
		}

	}
}
