namespace Autodesk.GeometryUtilities.BRepAPI;

using Autodesk.GeometryToolkit;
using Autodesk.NativeInterop;
using Newtonsoft.Json.Linq;
using Autodesk.GeometryUtilities.MeshAPI;
using Autodesk.GeometryUtilities.PrimitivesAPI;
using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Bounding-box queries run through the native toolkit, which reports each result under its input
/// source name.
/// </summary>
public static class Query
{

    /// <summary label="MakeInputBufferName">
    /// Creates a unique input buffer name for a BREP Body.
    /// </summary>
    private static string MakeInputBufferName(Body body)
    {
        // A fresh Guid makes every buffer name unique even when the body ID is null or repeated,
        // so two calls never share a response key.
        return $"BRepData_{body?.ID}_{Guid.NewGuid():N}";
    }

    /// <summary label="GetBoundingBox">
    /// Calculates the parametric bounding box for the Brep Body.
    /// </summary>
    /// <param name="brepBody">A Brep Body for which the bounding box will be calculated.</param>
    /// <param name="boundingBoxType">A type of bounding box.</param>
    public static BoundingBox3d GetBoundingBox(Body brepBody, BoundingBox3d.BoundingBoxType boundingBoxType = default)
    {
        if (brepBody is null)
            throw new ArgumentNullException(nameof(brepBody));

        //Construct surface and 3D curves if they do not exist
        SeamBuilder.AddSeamsForPeriodicFaces(brepBody);

        // Legacy naming preserved: toolkit expects a Source name that is also used as the response identifier key
        string inputBufferName = MakeInputBufferName(brepBody);

        // Serialize BRepBody to buffer
        byte[] inputBuffer = BRepBinarySerializer.SerializeToBytes(brepBody);

        // Prepare Toolkit inputs
        var inputBuffers = new Dictionary<string, byte[]>(StringComparer.Ordinal)
        {
            [inputBufferName] = inputBuffer
        };

        // Every failure in the block, including the ToolkitException thrown inside it, is
        // rewrapped as a ToolkitException carrying the inner message.
        try
        {
            List<Source> inputSources = new List<Source> { new Source() { Name = inputBufferName } };
            var inOptions = new BREPAPIInputOptions();
            inOptions.Sources = inputSources;

            var outputOptions = new BoundingBoxOutputOptions { BoundingBoxType = boundingBoxType };

            // Run Toolkit
            string responseJson = null;
            if (!RunGeometryToolkit(inOptions, outputOptions, inputBuffers, null, ref responseJson))
                throw new ToolkitException("Error in RunGeometryToolkit");

            JObject fileInfo = JObject.Parse(responseJson);

            // An empty response object or a missing bounding box entry gives a null return rather
            // than an exception.
            if (fileInfo.HasValues)
            {
                string inputFileName = inputBufferName;
                // The toolkit reports a per-source error under the source name with the
                // "_ToolkitError" suffix, and this is checked before any result is read.
                string toolkitErrorKey = inputFileName + "_ToolkitError";
                if (fileInfo.ContainsKey(toolkitErrorKey))
                    throw new ToolkitException(fileInfo[toolkitErrorKey]?.ToString() ?? "Unknown error");

                var boundingBox = TryReadBoundingBox(fileInfo, inputFileName);
                if (boundingBox != null)
                    return boundingBox;
            }
        }
        catch (Exception ex)
        {
            throw new ToolkitException("Error in GetBoundingBox: " + ex.Message, ex);
        }

        return null;
    }

    /// <summary label="GetBoundingBox">
    /// Calculates the parametric bounding box for the model stored in a file.
    /// </summary>
    /// <param name="asmFileName">An assembly file name.</param>
    /// <param name="boundingBoxType">A type of bounding box.</param> 
    public static BoundingBox3d GetBoundingBox(string asmFileName, BoundingBox3d.BoundingBoxType boundingBoxType = default)
    {
        // Blank or whitespace-only names are rejected as well as null ones.
        if (string.IsNullOrWhiteSpace(asmFileName))
            throw new ArgumentNullException(nameof(asmFileName));

        // Prepare Toolkit inputs
        List<Source> inputSources = new List<Source> { new Source() { Name = asmFileName } };
        // The file is read from disk by name, so no input buffers are passed to the toolkit.
        var inOptions = new SATInputOptions();
        inOptions.Sources = inputSources;

        BoundingBoxOutputOptions boundingBoxOption = new BoundingBoxOutputOptions { BoundingBoxType = boundingBoxType };

        try
        {
            // Run Toolkit
            string responseJson = null;
            if (!RunGeometryToolkit(inOptions, boundingBoxOption, null, null, ref responseJson))
                throw new ToolkitException("Error in RunGeometryToolkit");

            JObject fileInfo = JObject.Parse(responseJson);

            if (fileInfo.HasValues)
            {
                string inputFileName = asmFileName;
                string toolkitErrorKey = inputFileName + "_ToolkitError";
                if (fileInfo.ContainsKey(toolkitErrorKey))
                    throw new MeshException(fileInfo[toolkitErrorKey]?.ToString() ?? "Unknown error");

                var boundingBox = TryReadBoundingBox(fileInfo, inputFileName);
                if (boundingBox != null)
                    return boundingBox;
            }
        }
        catch (Exception ex)
        {
            throw new ToolkitException("Error in DebugCheckSum: " + ex.Message, ex);
        }

        return null;
    }

    /// <summary>
    /// Returns null whenever any required part is missing, so callers can treat absent and
    /// malformed results alike.
    /// </summary>
    private static BoundingBox3d TryReadBoundingBox(JObject fileInfoObj, string identifier)
    {
        // Parse JSON response
        if (!fileInfoObj.ContainsKey(identifier))
            return null;

        var fileInfo = fileInfoObj[identifier];
        if (fileInfo == null || !fileInfo.HasValues)
            return null;

        // The bounding box arrives as a JSON string nested inside the response, so it is parsed a
        // second time below.
        JToken bboxJSON = fileInfo["boundingBox"];
        if (bboxJSON == null || bboxJSON.Type != JTokenType.String)
            return null;

        JObject boundingBox = JObject.Parse(bboxJSON.ToString());
        JToken minJSON = boundingBox["min"];
        JToken maxJSON = boundingBox["max"];

        if (minJSON == null || maxJSON == null)
            return null;

        BoundingBox3d boundingBoxResult = new BoundingBox3d();

        // Min and max are arrays in x, y, z order; an array shorter than three throws and is
        // wrapped by the caller.
        const int xIndex = 0;
        const int yIndex = 1;
        const int zIndex = 2;
        
        boundingBoxResult.Min = new Point3d(
            minJSON[xIndex].Value<double>(),
            minJSON[yIndex].Value<double>(),
            minJSON[zIndex].Value<double>());
        
        boundingBoxResult.Max = new Point3d(
            maxJSON[xIndex].Value<double>(),
            maxJSON[yIndex].Value<double>(),
            maxJSON[zIndex].Value<double>());

        // An unknown or missing type leaves the default type in place instead of failing.
        JToken btypeJSON = boundingBox["boundingBoxType"];
        if (btypeJSON != null && btypeJSON.Type == JTokenType.String)
        {
            string btypeString = btypeJSON.ToString();
            if (Enum.TryParse<BoundingBox3d.BoundingBoxType>(btypeString, out BoundingBox3d.BoundingBoxType btypeValue))
                boundingBoxResult.Type = btypeValue;
        }

        // The rotation is optional; if parsing fails, the result simply has no rotation set.
        JToken orientationJSON = boundingBox["rotationTransform"];
        if (orientationJSON != null)
        {
            Matrix3d rotationTransform = ParseMatrix3dFromJson(orientationJSON);
            if (rotationTransform != null)
                boundingBoxResult.RotationTransform = rotationTransform;
        }

        return boundingBoxResult;
    }

    private static Matrix3d ParseMatrix3dFromJson(JToken jsonToken)
    {
        try
        {
            Matrix3d matrix = new Matrix3d();

            // The JSON is expected to be a 4x4 matrix as a flat array, or an object holding it in "elements"
            JArray jsonArray = null;

            // Both a bare array and an object with an "elements" array are accepted.
            if (jsonToken.Type == JTokenType.Array)
            {
                jsonArray = (JArray)jsonToken;
            }
            else if (jsonToken.Type == JTokenType.Object)
            {
                // If it's an object, try to find an "elements" property that contains an array
                JObject jsonObj = (JObject)jsonToken;
                if (jsonObj["elements"] != null && jsonObj["elements"].Type == JTokenType.Array)
                {
                    jsonArray = (JArray)jsonObj["elements"];
                }
            }

            // If we have a valid 16-element array, convert it to the 4x4 matrix
            if (jsonArray != null && jsonArray.Count == 16)
            {
                // Fill the matrix in row-major order
                for (int row = 0; row < 4; row++)
                {
                    for (int col = 0; col < 4; col++)
                    {
                        // Row-major flattening: for example, row 2 and column 1 read element 9.
                        int index = row * 4 + col;
                        matrix[row, col] = jsonArray[index].Value<double>();
                    }
                }
                return matrix;
            }
        }
        catch (Exception)
        {
            // If parsing fails, return null to indicate no valid transform was found
        }

        // Any other array length or a parse error gives null, which the caller ignores.
        return null;
    }

    private static bool RunGeometryToolkit(InputOptions inputOptions, OutputOptions outputOptions,
        IDictionary<string, byte[]> inputBuffers, IDictionary<string, byte[]> outputBuffers,
        ref string responseJson)
    {
        var logger = new Logger();
        // The toolkit logger is disposed when the method exits, after the toolkit has run.
        using var log = new Autodesk.GeometryToolkit.ToolkitLogger(logger);
        bool status = false;
        try
        {
            var tk = new Autodesk.GeometryToolkit.Toolkit
            {
                InOptions = inputOptions,
                OutOptions = outputOptions,
                InputBuffers = inputBuffers,
                OutputBuffers = outputBuffers,
            };
            // The log file is passed to the toolkit only when logging is active.
            if (log.IsLogging) tk.LogFile = log.LogFile;
            logger.Log(Logger.Level.Info, string.Format("Running GeometryToolkit:{0}", tk.DllVersion), null);
            responseJson = tk.Run();
            status = true;
        }
        catch (Exception ex)
        {
            logger.Log(Logger.Level.Fatal, string.Format("Failed to invoke GeometryToolkit DLL: {0}\n{1}",
                ex.Message, ex.StackTrace), null);
            // Invocation failures throw, so a false return is never reached; callers' false checks
            // are defensive.
            throw new MeshException("Cannot run Toolkit." + ex.Message, ex);
        }

        return status;
    }
}
