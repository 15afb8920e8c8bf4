/*
 * Temporarily sets the static ObjectFactory.DefaultJSONFormatSpec to APSJSON for the lifetime of
 * an instance. Dispose restores the value captured at construction, so a using block scopes the
 * change.
 */
using System;
using Autodesk.GeometryUtilities.PrimitivesAPI.IO.JSON;

namespace Autodesk.GeometryUtilities.ConversionAPI.Internal;

internal class APSJSONFormatChanger : IDisposable
{
    private ObjectFactory.JSONFormatSpecification _originalSpec;

    public APSJSONFormatChanger()
    {
        _originalSpec = ObjectFactory.DefaultJSONFormatSpec;
        ObjectFactory.DefaultJSONFormatSpec = ObjectFactory.JSONFormatSpecification.APSJSON;
    }

    public void Dispose()
    {
        ObjectFactory.DefaultJSONFormatSpec = _originalSpec;
    }
}
