using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.DesignTranslator
{
    /// <summary>
    /// Producer options for multi-source JSON files, which are temporary: the caller removes them
    /// with DeleteSources once the translation is over.
    /// </summary>
    public class MULTIProducerOptions : FileProducerOptions
    {
        public MULTIProducerOptions() : base(FormatType.MULTI) { }
        public MULTIProducerOptions(List<Source> sources) : this() { Sources = sources; }

        /// <summary>
        /// Deletes the source files; one that cannot be deleted is left behind.
        /// </summary>
        public void DeleteSources()
        {
            foreach (var source in Sources ?? new List<Source>())
            {
                try
                {
                    File.Delete(source.Name);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
