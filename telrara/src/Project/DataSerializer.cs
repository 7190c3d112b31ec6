using System;
using System.Collections.Generic;
using System.IO;
using telrara.Data;

namespace telrara.Project
{
    //-------------------------------------
    // Data serializer base class
    //-------------------------------------
    /// <summary>
    /// Base of the data serializers: writes and reads records grouped by section id to and from a stream.
    /// </summary>
    public abstract class DataSerializer
    {
        public abstract void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream);

        public abstract void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback);

        public abstract void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream);

        public abstract void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback);
    }
}
