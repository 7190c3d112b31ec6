/*
 * Gives a converter one input: a child object that links to another object, whose data source ID
 * the converters read when they gather records. Each registered property gets the name of its
 * backing field as a string, so _linkedObject and _order must keep the names passed at 26 and 36.
 * LastDataRecord is a plain auto-property and is not registered.
 */
#region Usings

using telrara.Buses;
using telrara.Objects;
using telrara.Data;
using System.ComponentModel;

#endregion

namespace bravobex.Objects
{
    public class bravobexDataSource : CObject, IDataSource, IOrderedObject
    {
        #region Support fields 
        /// <summary>
        /// Null until a link is set. While it is null, getName falls back to the base name and the
        /// converters skip this source when they collect source IDs.
        /// </summary>
        private IObject _linkedObject;
        private int _order;

        #endregion

        #region CObject
        public override void initialize()
        {
            base.initialize();

            CLinkProperty propertyLinkedObject = new CLinkProperty("LinkedObject", this, "_linkedObject");
            propertyLinkedObject.isRemoveOwnerWithLinkedObject = true;
            propertyLinkedObject.Category = "LinkedObjects";
            propertyLinkedObject.DisplayName = "LinkedObject";
            // The link is kept out of the visible property list. It is set through the
            // LinkedObject setter, which calls setPropertyValue before storing the field.
            propertyLinkedObject.IsVisible = false;

            this.addProperty(propertyLinkedObject);



            // Order is read-only in the editor, so code can change it only through the Order
            // setter.
            this.addProperty(new CIntProperty("Order", this, "_order") { Category = "Order", DisplayName = "Order", IsReadOnly = true });
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Sensor");
        }

        public override string getName()
        {
            // For example, if the linked object is named "T1", this returns "T1". Without a link
            // it returns the base class name.
            if (_linkedObject == null)
                return base.getName();

            return _linkedObject.getName();
        }
        #endregion

        #region Properties
        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }
            set
            {
                this.setPropertyValue("LinkedObject", value);

                _linkedObject = value;
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                this.setPropertyValue("Order", value);
                _order = value;
            }
        }
        public IDataRecord LastDataRecord
        {
            get;
            set;
        }
        #endregion
    }
}
