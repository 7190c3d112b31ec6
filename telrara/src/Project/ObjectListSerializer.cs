using System;
using System.Collections.Generic;
using System.IO;
using telrara.Objects;

namespace telrara.Project
{
    //----------------------------------------
    // Object list serializer base class
    //----------------------------------------
    /// <summary>
    /// Base of the object list serializers: writes objects to a stream and reads them back.
    /// </summary>
    public abstract class ObjectListSerializer
    {
        public abstract void deserialize(Stream stream, Action<int> progressCallback);

        public abstract void serialize(List<IObject> objects, Stream stream, Action<int> progressCallback);
    }
}
