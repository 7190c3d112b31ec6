/*
 * Persists records in the "/data.xml" part of the project's zip package, whose path comes from the
 * "ProjectFileName" parameter. addData opens the package read-only and has XMLDataSerializer
 * either merge the records into the existing part or serialize a new one into a memory stream.
 * After the package is closed, ProjectPackageManager writes that stream back as the part. getData
 * reads the same part and lets the serializer append records matching the filter. getLastData,
 * removeData and removePeaks have empty bodies, so with this store those calls affect memory data
 * only. Exceptions end in an outer catch: addData then reports false and getData leaves the list
 * as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using telrara.Buses;
using telrara.Project;

namespace telrara.Data
{
    /// <summary>
    /// Класс хрнанилища данных в файле.
    /// </summary>
    public class CFileDataStorage : IDataStorage
    {
        /// <summary>
        /// Returns true only when the part was rebuilt and written back; null or empty records, a
        /// blank path or a missing file return false without touching the file. The default here is
        /// false, but the collector's flushData passes true.
        /// </summary>
        public bool addData(string sectionId, List<IDataRecord> records, bool isCheckUnique = false)
        {
            if (records == null)
            {
                return false;
            }

            if (records.Count == 0)
            {
                return false;
            }

            // The filter carries only the section id, telling appendData which section receives
            // the records.
            IFindFilter filter = new CFindFilter() { SectionID = sectionId };

            string filePath = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }

            if (!File.Exists(filePath))
            {
                return false;
            }

            bool isSaveSuccess = false;

            try
            {
                // The new part is built in memory while the package is open for reading only.
                using (var ms = new MemoryStream())
                {
                    using (ZipPackage package = (ZipPackage)Package.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            Uri uriZipFile = new Uri(@"/data.xml", UriKind.Relative);
                            if (package.PartExists(uriZipFile))
                            {
                                Stream inStream = package.GetPart(uriZipFile).GetStream();
                                inStream.Position = 0;
                                XMLDataSerializer serializer = new XMLDataSerializer();
                                serializer.appendData(inStream, ms, records, filter, isCheckUnique);
                            }
                            else
                            {
                                var dataContainer = new Dictionary<string, List<IDataRecord>>();
                                // Without data.xml all records go under sectionId.
                                dataContainer.Add(sectionId, records);
                                XMLDataSerializer serializer = new XMLDataSerializer();
                                serializer.serialize(dataContainer, ms);
                            }
                        }
                        catch (Exception e)
                        {
                            // A read failure is passed on, so data.xml is not replaced.
                            string errorMessage = LocalizerBus.getL(@"ExtractResourceError") + @": " + e.Message;
                            throw;
                        }
                    }

                    // Writing happens after the using block has closed the read handle on the same
                    // file.
                    ProjectPackageManager packageManager = new ProjectPackageManager();
                    packageManager.saveToPackageReplaceExisting(filePath, @"/data.xml", ms);
                    isSaveSuccess = true;
                }
            }
            catch (Exception)
            {
            }

            return isSaveSuccess;
        }

        public void getLastData(List<IDataRecord> records, IFindFilter filter)
        {
        }

        /// <summary>
        /// The list stays unchanged when the path is blank, the file is absent, the part is missing
        /// or reading fails.
        /// </summary>
        public void getData(List<IDataRecord> records, IFindFilter filter)
        {
            string filePath = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            if (string.IsNullOrWhiteSpace(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                using (ZipPackage package = (ZipPackage)Package.Open(filePath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        Uri uriData = new Uri(@"/data.xml", UriKind.Relative);
                        if (package.PartExists(uriData))
                        {
                            Stream inStream = package.GetPart(uriData).GetStream();
                            inStream.Position = 0;
                            XMLDataSerializer serializer = new XMLDataSerializer();
                            serializer.find(inStream, records, filter);
                        }
                        else
                        {
                            string errorMessage = LocalizerBus.getL(@"ResourceNotFindInProjectFile") + @": data.xml";
                        }
                    }
                    catch (Exception e)
                    {
                        string errorMessage = LocalizerBus.getL(@"ExtractResourceError") + @": " + e.Message;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void removeData(IFindFilter filter)
        {
        }

        public void removePeaks(IFindFilter filter)
        {
        }
    }
}
