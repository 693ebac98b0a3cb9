namespace TELRAVIK.Wia.Toolbox
{
    using System.Runtime.Serialization;
    using System.Xml;

    /// <summary>
    /// Meta XML configuration file class.
    /// </summary>
    public static class MetaXmlConfigurationFile
    {
        /// <summary>
        /// Constructs an object from an XML file.
        /// </summary>
        /// <typeparam name="T">The type of object to construct</typeparam>
        /// <param name="atomicFileWriteAndRecover">The atomic file write and recover object.</param>
        /// <returns>The object.</returns>
        public static T ConstructObjectFromDataContractSerializedXml<T>(MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover atomicFileWriteAndRecover)
            where T : class
        {
            // Reads the target file directly. Any exception from a missing file or bad XML reaches
            // the caller, unlike the write path.
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(atomicFileWriteAndRecover.TargetDataFileFullPath))
            using (XmlReader reader = XmlReader.Create(streamReader))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }

        /// <summary>
        /// Performs an atomic write to a Meta XML configuration file.
        /// </summary>
        /// <typeparam name="T">The type of object</typeparam>
        /// <param name="self">The object to serialize to XML.</param>
        /// <param name="atomicFileWriteAndRecover">The atomic file write and recover object.</param>
        /// <param name="xmlWriterSettings">The XML writer settings.</param>
        /// <returns>A value indicating if the write succeeded or not.</returns>
        public static bool AtomicWriteToDataContractSerializedXml<T>(
                this T self,
                MetaAtomicFileOperations.MetaAtomicFileWriteAndRecover atomicFileWriteAndRecover,
                XmlWriterSettings xmlWriterSettings = null) where T : class
        {
            if (xmlWriterSettings == null)
            {
                xmlWriterSettings = new XmlWriterSettings() { Indent = true };
            }

            try
            {
                // The data is written to a fresh temp file first, so the target is never left
                // half-written.
                string atomicTempFile = atomicFileWriteAndRecover.GenerateTempFileNameFullPathForWritingData();

                // The writer must be disposed, which flushes and closes the file, before the
                // replace renames it.
                using (XmlWriter w = XmlWriter.Create(atomicTempFile, xmlWriterSettings))
                {
                    DataContractSerializer s = new DataContractSerializer(typeof(T));
                    s.WriteObject(w, self);
                }

                // If the replace fails, the temp file stays behind. Recovery or cleanup deletes it
                // later.
                return atomicFileWriteAndRecover.ReplaceDataFileWithAtomicTempFile(atomicTempFile);
            }
            catch
            {
                return false;
            }
        }
    }
}
