/*
 * Saves a list of objects as XML and reads it back. The root Objects element holds Object elements
 * with type, id and parentId attributes, each containing Property children with a name, a type and
 * a text value. Loading uses a forward-only XmlReader. Each Object element creates an object by
 * sending a CREATE_OBJECT query on the message bus with the stored type name. The Property
 * elements that follow are applied to the most recently created object with change notifications
 * off. Deserialize keeps only the latest object in a local variable and returns nothing.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Xml;

namespace telrara.Project
{
    //----------------------------------------
    // Xml object list serializer class
    //----------------------------------------
    public class XmlObjectListSerializer : ObjectListSerializer
    {

        //----------------------------------------
        // Deserialize
        //----------------------------------------
        public override void deserialize(System.IO.Stream stream, Action<int> progressCallback)
        {

            if (stream == null)
            {
                return;
            }

            IObject currObject = null;
            int currPercent = 0;
            bool skipRead = false;

            using (XmlReader reader = XmlReader.Create(stream))
            {

                // Without skipping Read after a Property, the node the reader has already moved to
                // would be passed over, so the second of two adjacent Property elements would be
                // lost.
                while (skipRead || reader.Read())
                {
                    skipRead = false;
                    switch (reader.NodeType)
                    {

                        case XmlNodeType.Element:

                            string elementName = reader.Name;

                            // Elements other than Object and Property, such as the Objects root,
                            // are ignored. A Property belongs to whichever Object was read last,
                            // not to its parent element.
                            if (elementName == "Object")
                            {
                                // If creation fails, currObject is null; the properties that
                                // follow are still read but applied to nothing.
                                currObject = deserializeObject(reader);

                                long pos = stream.Position;
                                long maxPos = stream.Length;
                                // Position runs ahead of parsing because XmlReader reads in
                                // buffers, so the percentage moves in steps.
                                int percent = (int)((float)pos / (float)maxPos * 100f);
                                if (currPercent != percent) 
                                {
                                    if (progressCallback != null)
                                    {
                                        progressCallback(percent);
                                        currPercent = percent;
                                    }
                                }

                            }
                            else if (elementName == "Property")
                            {
                                deserializeProperty(currObject, reader);
                                skipRead = true;
                            }

                            break;
                    }
                }

            }

        }

        //----------------------------------------
        // Serialize
        //----------------------------------------
        public override void serialize(List<IObject> objects, System.IO.Stream stream, Action<int> progressCallback)
        {

            if (objects == null)
            {
                return;
            }

            if (stream == null)
            {
                return;
            }

            // Indented output makes one element per line.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            int currPercent = 0;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("Objects");

                int objCount = objects.Count;
                for (int ti = 0; ti < objects.Count; ti++) 
                { 
                    serializeObject(objects[ti], writer);

                    // The percentage uses the index before the object counts, so 3 objects give 0,
                    // 33 and 66. 0 is not sent, because currPercent starts at 0.
                    int percent = (int)((float)ti / (float)objCount * 100f);
                    if (currPercent != percent)
                    {
                        if (progressCallback != null)
                        {
                            progressCallback(percent);
                            currPercent = percent;
                        }
                    }

                }

                // Closes the Objects root. Disposing the writer leaves the stream open, since
                // CloseOutput is false by default.
                writer.WriteEndElement();
                writer.Flush();

            }

        }

        //----------------------------------------
        // Deserialize object
        //----------------------------------------
        private IObject deserializeObject(XmlReader reader)
        {

            if (reader == null)
            { 
                return null;
            }

            // GetAttribute returns null for a missing attribute, so an Object without a type asks
            // the bus to create a null class name.
            string className = reader.GetAttribute("type");
            string id = reader.GetAttribute("id");
            string parentID = reader.GetAttribute("parentId");

            IObject createdObject = createObjectByClassName(className) as IObject;

            if (createdObject != null)
            {
                createdObject.setId(id);
                // Only the parent's id is stored; no parent object is looked up here.
                createdObject.setParentId(parentID);
            }

            return createdObject;

        }

        //----------------------------------------
        // Deserialize Property
        //----------------------------------------
        private void deserializeProperty(IObject obj, XmlReader reader)
        {

            // These attributes must be read before the content call below moves the reader off the
            // element.
            string name = reader.GetAttribute("name");
            string type = reader.GetAttribute("type");

            // ReadElementContentAsString moves the reader past the element onto the next node, so
            // the main loop handles that node without calling Read first.
            string value = reader.ReadElementContentAsString();

            if (obj != null)
            {
                // Notifications are off while the loaded value is set, so loading raises no change
                // events. Afterwards they are set to true, not restored to their earlier state.
                obj.IsChangeNotificationEnabled = false;
                obj.setPropertyValue(name, value);
                obj.IsChangeNotificationEnabled = true;
            }
            
        }

        //----------------------------------------
        // Serialize object
        //----------------------------------------
        private void serializeObject(IObject obj, XmlWriter writer)
        {

            if (obj == null)
            {
                return;
            }

            if (writer == null)
            {
                return;
            }

            writer.WriteStartElement("Object");
            // Only the short class name is written, without a namespace, and it is what goes back
            // as the class name in the create query on load.
            writer.WriteAttributeString("type", obj.GetType().Name);
            writer.WriteAttributeString("id", obj.getId());
            IObject parent = obj.getParent();
            if (parent != null)
            {
                writer.WriteAttributeString("parentId", parent.getId());
            }
            else 
            { 
                // Root objects get an empty parentId, so they come back with "" rather than null
                // as their parent id.
                writer.WriteAttributeString("parentId", string.Empty);
            }

            IProperty[] properties = obj.getProperties();
            foreach (IProperty property in properties) 
            { 
                serializeProperty(property, writer);
            }

            writer.WriteEndElement();

        }

        //----------------------------------------
        // Serialize Parameter
        //----------------------------------------
        private void serializeProperty(IProperty property, XmlWriter writer)
        {

            if (property == null)
            {
                return;
            }

            writer.WriteStartElement("Property");
            writer.WriteAttributeString("name", property.Name);
            writer.WriteAttributeString("type", property.GetType().Name);
            // The text written is the property's ToString(), and on load it is passed back through
            // setPropertyValue.
            writer.WriteValue(property.ToString());
            writer.WriteEndElement();

        }

        //----------------------------------------
        // Create object by class name
        //----------------------------------------
        private IObject createObjectByClassName(string className)
        {

            // The query passes through the message bus. If no handler sets an "Object" parameter,
            // the null fallback is returned and the caller gets no object.
            CQuery query = new CQuery((int)telrara.Info.QueryCode.CREATE_OBJECT);
            query.setParameter("ClassName", className);
            MessageBus.sendQuery(query);
            return query.getParameter<IObject>("Object", null);

        }

    }

}
