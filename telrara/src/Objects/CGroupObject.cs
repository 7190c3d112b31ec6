/*
 * Groups other objects under one object that can't be created by itself. The members are kept in
 * an ordered list with no nulls or repeats added through addObject. Both constructors call
 * initialize, which must run before any member is used because it creates the list. A typed cast
 * on the group goes to the first member, so a group acts as its first member when cast. An empty
 * group falls back to its own base behaviour.
 */
using telrara.Buses;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace telrara.Objects
{

    // -------------------------------------------
    // Group Object
    // -------------------------------------------
    public class CGroupObject : CObject
    {

        // -------------------------------------------
        // Variables
        // -------------------------------------------
        private List<IObject> _objects;

        //----------------------------------------------
        // Group Object::constructor
        // ----------------------------------------------
        public CGroupObject()
        {
            initialize();
        }

        //----------------------------------------------
        // Group Object::constructor with objects
        // ----------------------------------------------
        public CGroupObject(List<IObject> objects)
        {

            // The localized name is set before initialize runs, and the members are added only
            // after initialize has created the list.
            _name = LocalizerBus.getL("Group");

            initialize();
            // AddRange takes the given list as it is, without the null and duplicate checks in
            // addObject, so nulls or repeats passed here become members. A null list throws
            // ArgumentNullException.
            _objects.AddRange(objects);
        }

        //----------------------------------------------
        // Group Object::initialize
        // ----------------------------------------------
        public override void initialize()
        {

            base.initialize();
            // Every call replaces the list, so calling initialize again on a filled group drops
            // all its members.
            _objects = new List<IObject>();

        }

        //----------------------------------------------
        // Group Object::isCreatable
        // ----------------------------------------------
        public override bool isCreatable()
        { 
            return false;
        }

        //----------------------------------------------
        // Group Object::getDefaultName
        // ----------------------------------------------
        public override string getDefaultName()
        {
            return "GroupObject";
        }

        //----------------------------------------------
        // Group Object::addObject
        // ----------------------------------------------
        public void addObject(IObject obj)
        {

            if (obj == null)
            { 
                return;
            }

            // Contains compares with Equals, so an object that is already a member is not added a
            // second time and keeps its first position.
            if (_objects.Contains(obj))
            { 
                return;
            }

            _objects.Add(obj);

        }

        //----------------------------------------------
        // Group Object::clear
        // ----------------------------------------------
        public void clear()
        {
            _objects.Clear();
        }

        //----------------------------------------------
        // Group Object::getObjects
        // ----------------------------------------------
        public IObject[] getObjects()
        {
            // ToArray returns a new array, so callers can't add or remove members through it.
            return _objects.ToArray();
        }

        //----------------------------------------------
        // Group Object::getObjectCast
        // ----------------------------------------------
        public override T getObjectCast<T>()
        {

            // An empty group has no member to cast, so the cast goes to the base object instead.
            if (_objects.Count == 0)
            {
                return base.getObjectCast<T>();
            }

            IObject firstObject = _objects.First();
            // A null first member can only come from the list constructor, since addObject rejects
            // null; in that case the result is default(T).
            if (firstObject != null)
            {
                return firstObject.getObjectCast<T>();
            }
            return default(T);

        }

    }

}
