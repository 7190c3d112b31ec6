/*
 * Deletes model objects in response to a query, optionally after a confirmation dialog, and can
 * then move the model cursor near the deleted objects. Objects come either as a ready list or as a
 * single Object. A single group object is replaced by those of its members that allow deletion,
 * while a single plain object is used only if it allows deletion itself. After the model removes
 * them, the cursor can move to what the remembered parent's getChild returns, or to that parent
 * when getChild gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using telrara.Model;
using telrara.Buses;
using telrara.Objects;
using System.Windows;

namespace telrara.Executors
{
    public class telraraDeleteObjectExecutor : CExecutor
    {
        public override void initialize()
        { // override
            base.initialize();
            addOperationCode(12);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            // Set only on the single-object path; when the query passes a list this stays null,
            // and the cursor is left where it was.
            telrara.Objects.IObject newSelectedObject = null;

            List<telrara.Objects.IObject> Objects = query.getParameter<List<IObject>>("Objects", null);
            if (Objects == null)
            {
                telrara.Objects.IObject Object = query.getParameter<IObject>("Object", null);
                if (Object == null)
                    return;
                if(!Object.isCanBeDeleted())
                    return;

                Objects = new List<IObject>();

                // The group itself is not deleted, only its deletable members. Each match
                // overwrites newSelectedObject, so the parent of the last deletable member is the
                // one kept.
                if (Object is CGroupObject)
                {
                    foreach (var obj in (Object as CGroupObject).getObjects())
                    {
                        if (obj.isCanBeDeleted())
                        {
                            Objects.Add(obj);
                            newSelectedObject = obj.getParent();
                        }
                    }
                }
                else
                {

                    Objects.Add(Object);
                    newSelectedObject = Object.getParent();
                }
            }
            // An empty list, or a group with no deletable members, returns here before any dialog
            // is shown.
            if (Objects.Count == 0)
                return;

            if (query.getParameter<bool>("IsShowQueryDialog", false))
            {
                string caption = LocalizerBus.getL("DeletingObjectHeader");
                StringBuilder sb = new StringBuilder();
                sb.Append(LocalizerBus.getL("DeletingObjectQuery"));
                // Builds the prompt as the localized question followed by the names joined with
                // commas; for objects named A and B this gives the question, then " A, B?".
                for (int i = 0; i < Objects.Count; i++)
                {
                    if (i == 0)
                        sb.Append(" " + Objects[i].getName());
                    else
                        sb.Append(", " + Objects[i].getName());
                }
                sb.Append("?");
                // Any answer other than OK returns before the model is changed.
                if (MessageBox.Show(sb.ToString(),caption, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    return; // Отказался
            }

            _model.removeObjects(Objects);
            if (query.getParameter<bool>("IsChangeCursorAfterDeleting", false) && newSelectedObject != null)
            {
                // When the parent has a child, the cursor goes to that child; otherwise it goes to
                // the parent.
                IObject next = newSelectedObject.getChild<IObject>();
                if (next == null)
                {
                    _model.Cursor.Object = newSelectedObject;
                }
                else
                    _model.Cursor.Object = newSelectedObject = next;
            }
        }
    }
}
