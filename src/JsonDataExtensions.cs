/*
 * Gives JsonData the EnsureDictionary() that LitJson keeps private: the data as IDictionary.
 */
using System;
using System.Collections;
using LitJson;

public static class JsonDataExtensions
{
    /// <summary>
    /// Returns the data as IDictionary. Data of no type yet becomes an empty object, as in LitJson;
    /// any other non-object (an array, a string ...) throws InvalidOperationException.
    /// </summary>
    public static IDictionary EnsureDictionary(this JsonData d)
    {
        if (d.GetJsonType() == JsonType.None)
        {
            d.SetJsonType(JsonType.Object);
        }
        if (!d.IsObject)
        {
            throw new InvalidOperationException("Instance of JsonData is not a dictionary");
        }
        return d;
    }
}
