/*
 * Holds schema JSON strings supplied by the caller and can write them to a temporary text file,
 * one compact JSON object per line. SchemaFile is set only after a successful OutputToFile.
 * RemoveFile deletes that file and clears the path even if the deletion throws, so a later
 * RemoveFile call does nothing.
 */
using Autodesk.GeometryUtilities.ConversionAPI.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.GeometryUtilities.ConversionAPI
{
    /// <summary>
    /// User-populated, external schema registry
    /// </summary>
    public class SchemaRegistry : List<string>
    {
        internal string? SchemaFile { get; private set; }

        internal void OutputToFile()
        {
            try
            {
                // Path.GetTempFileName supplies a unique temp name; the schemas are written to
                // that name with a .txt extension.
                string filePath = Path.ChangeExtension(Path.GetTempFileName(), ".txt");
                using (StreamWriter writer = new StreamWriter(filePath, false))
                {
                    foreach (string schema in this)
                    {
                        // Each schema is reparsed and written without indentation, so a multi-line
                        // schema takes one line; text that is not a JSON object throws here.
                        writer.WriteLine(JObject.Parse(schema).ToString(Formatting.None));
                    }
                }

                SchemaFile = filePath;
            }
            catch (Exception e)
            {
                // Any parse or I/O failure surfaces as SchemaException, and SchemaFile keeps its
                // earlier value because it is assigned only after writing succeeds.
                throw new SchemaException("One or more schemas are not valid JSON.", e);
            }
        }

        internal void RemoveFile()
        {
            if (SchemaFile is not null)
            {
                try
                {
                    File.Delete(SchemaFile);
                }
                finally
                {
                    SchemaFile = null;
                }
            }
        }
    }
}
