/*
 * Stores and fetches named parts in a ZIP package file through System.IO.Packaging. Its methods
 * write a stream or a set of files into parts, replacing or creating them, copy parts to new names
 * inside one package, and read a part into a stream. They can also delete every part not on a keep
 * list, or extract parts to files in a folder. Each method opens the package, works on it and
 * disposes it, which writes the changes to disk, so no state is kept between calls. Part URIs must
 * begin with "/"; extractParts adds that slash itself, while the other methods use the part name
 * exactly as given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Packaging;
using System.Windows;

namespace telrara.Project
{
    //--------------------------------------------
    // Project Package Manager class
    //--------------------------------------------
    public class ProjectPackageManager
    {
        //--------------------------------------------
        // Save to new package
        //--------------------------------------------
        public void saveToNewPackage(string packageFileName, string partName, Stream dataStream)
        {

            // A null stream returns before the package file is touched.
            if (dataStream == null)
            {
                return;
            }

            // The stream is rewound so its whole content is copied; this needs a seekable stream.
            dataStream.Position = 0;

            // FileMode.Create overwrites any existing file, so every other part of an existing
            // package is lost, unlike with saveToPackageReplaceExisting.
            using (System.IO.Packaging.ZipPackage package =
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, FileMode.Create,
                FileAccess.ReadWrite))
            {

                Uri uri = new Uri(partName, UriKind.Relative);
                System.IO.Packaging.PackagePart part =
                    package.CreatePart(uri, "", CompressionOption.Normal);
                System.IO.Stream targetStream = part.GetStream();

                // The copied data is committed when the package is disposed at the end of the
                // using block.
                dataStream.CopyTo(targetStream);

            }

        }

        //--------------------------------------------
        // Save to package
        //--------------------------------------------
        public void saveToPackageReplaceExisting(
            string packageFileName, string partName, Stream dataStream)
        {
            if (dataStream == null)
            {
                return;
            }

            dataStream.Position = 0;

            // An existing package is opened so its other parts are kept; a new package file is
            // created only when none exists.
            FileMode mode = FileMode.Open;
            if (!File.Exists(packageFileName))
            { 
                mode = FileMode.Create; 
            }

            using (System.IO.Packaging.ZipPackage package =
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, mode,
                FileAccess.ReadWrite))
            {

                Uri uri = new Uri(partName, UriKind.Relative);
                // CreatePart throws if the URI is already in use, so an existing part is deleted
                // first to be replaced.
                if (package.PartExists(uri))
                {
                    package.DeletePart(uri);
                }
          
                System.IO.Packaging.PackagePart part =
                    package.CreatePart(uri, "", CompressionOption.Normal);
                System.IO.Stream targetStream = part.GetStream();

                dataStream.CopyTo(targetStream);

            }

        }

        //--------------------------------------------
        // Duplicate parts
        //--------------------------------------------
        public void dublicateParts(
            string packageFileName, List<KeyValuePair<string, string>> parts)
        {

            // With a null list or no package file nothing is done; this method never creates a
            // package.
            if (parts == null) { return; }

            if (!File.Exists(packageFileName))
            {
                return;
            }

            using (System.IO.Packaging.ZipPackage package =
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, FileMode.Open,
                FileAccess.ReadWrite))
            {

                // Each pair maps a source part name (Key) to a target part name (Value).
                for (int ti = 0; ti < parts.Count; ti++)
                {

                    string sourcePartName = parts[ti].Key;
                    string targetPartName = parts[ti].Value;

                    // Pairs with a blank source or target name are skipped.
                    if (!string.IsNullOrWhiteSpace(sourcePartName) && !string.IsNullOrWhiteSpace(targetPartName))
                    { 
                        
                    }
                    else
                    {
                        continue;
                    }

                    Uri sourceUri = new Uri(sourcePartName, UriKind.Relative);
                    Uri targetUri = new Uri(targetPartName, UriKind.Relative);

                    // A missing source part is skipped without error. An existing target is
                    // deleted first, because CreatePart throws on a URI that is already in use.
                    if (package.PartExists(sourceUri))
                    {

                        // dublicate
                        if (package.PartExists(targetUri))
                        {
                            package.DeletePart(targetUri);
                        }

                        PackagePart sourcePart = package.GetPart(sourceUri);

                        // The source part is read from its start into the new target part.
                        System.IO.Stream sourceStream = sourcePart.GetStream();
                        if (sourceStream == null)
                        {
                            continue;
                        }

                        PackagePart targetPart = package.CreatePart(targetUri, "", CompressionOption.Normal);
                        System.IO.Stream targetStream = targetPart.GetStream();

                        if (targetStream != null)
                        {
                            sourceStream.CopyTo(targetStream);
                        }

                    }

                }

            }

        }

        //--------------------------------------------
        // Save to package
        //--------------------------------------------
        public void saveToPackageReplaceExisting(
            string packageFileName, string[] partNames, string[] fileNames, Action<int> onProgress = null)
        {

            // With no part names, or a null file list, the package is neither opened nor created.
            if (partNames == null || partNames.Length == 0)
            {
                return;
            }

            if (fileNames == null)
            {
                return;
            }

            FileMode mode = FileMode.Open;
            if (!File.Exists(packageFileName))
            {
                mode = FileMode.Create;
            }

            using (System.IO.Packaging.ZipPackage package =
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, mode,
                FileAccess.ReadWrite))
            {

                // Names and files are paired by index up to the shorter array, so extra entries in
                // the longer array are ignored.
                for (int ti = 0; ti < partNames.Length && ti < fileNames.Length; ti++) 
                {
                    
                    string partName = partNames[ti];
                    string fileName = fileNames[ti];

                    // Entries with a blank part name or a file that doesn't exist are skipped, and
                    // no progress is reported for them.
                    if (!string.IsNullOrWhiteSpace(partName) && File.Exists(fileName))
                    {
                        
                    }
                    else
                    {
                        continue;
                    }
                    
                    Uri uri = new Uri(partName, UriKind.Relative);
                    if (package.PartExists(uri))
                    {
                        package.DeletePart(uri);
                    }
          
                    System.IO.Packaging.PackagePart part =
                        package.CreatePart(uri, "", CompressionOption.Normal);
                    System.IO.Stream targetStream = part.GetStream();

                    // Each source file is opened read-only and closed as soon as its copy is done.
                    using (FileStream sourceStream = new FileStream(fileName,
                        FileMode.Open, FileAccess.Read))
                    {
                        sourceStream.CopyTo(targetStream);
                    }

                    if (onProgress != null)
                    {
                        // Progress uses the index before the copy counts, so 4 parts report 0, 25,
                        // 50 and 75; 100 is never sent.
                        onProgress((int)((double)ti / (double)partNames.Length * 100.0));
                    }

                }

            }

        }

        //--------------------------------------------
        // Read data from package
        //--------------------------------------------
        public void readDataFromPackage(string packageFileName,
            string partName, Stream dataStream)
        {

            // Returns without touching dataStream when the package file is missing, the part name
            // is blank or the stream is null.
            if (!File.Exists(packageFileName))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(partName))
            {
                return;
            }

            if (dataStream == null)
            {
                return;
            }

            // The part is written from the start of dataStream, and CopyTo leaves the position at
            // the end, so the caller must rewind before reading.
            dataStream.Position = 0;

            // The package is opened read-only because this method only reads; a missing part
            // leaves dataStream unchanged.
            using (System.IO.Packaging.ZipPackage package = 
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, FileMode.Open, 
                FileAccess.Read))
            {

                Uri uri = new Uri(partName, UriKind.Relative);
                if (package.PartExists(uri))
                {
                    package.GetPart(uri).GetStream().CopyTo(dataStream);
                }

            }

        }

        //--------------------------------------------
        // Remove non-using parts
        //--------------------------------------------
        public void removeNonUsingParts(string packageFileName, IEnumerable<string> partNames)
        {

            if (!File.Exists(packageFileName))
            {
                return;
            }

            if (partNames == null)
            {
                return;
            }

            // URIs are collected first and deleted after the loop, so the parts collection is not
            // changed while GetParts is being enumerated.
            List<Uri> deleteUris = new List<Uri>();

            using (System.IO.Packaging.ZipPackage package = 
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, FileMode.Open, 
                FileAccess.ReadWrite))
            {

                foreach (PackagePart part in package.GetParts())
                {
                    Uri partUri = part.Uri;
                    // The test is an exact string match on the part URI, which begins with "/", so
                    // keep names must look like "/data.xml"; a plain "data.xml" does not match,
                    // and that part is deleted.
                    string partUriString = partUri.ToString();
                    if (!partNames.Contains(partUriString))
                    {
                        deleteUris.Add(partUri);
                    }
                }

                foreach (Uri deleteUri in deleteUris)
                {
                    package.DeletePart(deleteUri);
                }

            }

        }

        //--------------------------------------------
        // Extract parts
        //--------------------------------------------
        public void extractParts(string packageFileName,
            string extractPath, string[] partNames, string[] fileNames)
        {

            // Returns when the package file is missing or the part list is null.
            if (!File.Exists(packageFileName))
            {
                return;
            }

            if (partNames == null)
            {
                return;
            }

            using (System.IO.Packaging.ZipPackage package =
                (System.IO.Packaging.ZipPackage)Package.Open(packageFileName, FileMode.Open,
                FileAccess.ReadWrite))
            {

                // Parts and file names are paired by index up to the shorter array.
                for (int ti = 0; ti < partNames.Length && ti < fileNames.Length; ti++) 
                {

                    if (!string.IsNullOrWhiteSpace(partNames[ti]) &&
                        !string.IsNullOrWhiteSpace(fileNames[ti]))
                    {

                    }
                    else
                    {
                        continue;
                    }

                    // A leading "/" is added here, so part names are given without it, unlike in
                    // the other methods.
                    Uri uri = new Uri("/" + partNames[ti], UriKind.Relative);

                    // Only the file-name portion of each entry is used, so "C:\\data\\run1.csv"
                    // becomes extractPath followed by "\\run1.csv".
                    string targetFile = extractPath + "\\" + Path.GetFileName(fileNames[ti]);

                    // A missing part is skipped and no file is created for it; an existing target
                    // file is overwritten.
                    if (package.PartExists(uri))
                    {

                        using (FileStream targetStream =
                            new FileStream(targetFile, FileMode.Create))
                        {
                            package.GetPart(uri).GetStream().CopyTo(targetStream);
                        }

                    }

                }

            }

        }

    }

}
