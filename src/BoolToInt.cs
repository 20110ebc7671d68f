using System;
using Newtonsoft.Json;

public class BoolToInt : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(Boolean);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A true/false literal is read as it is; a null keeps the field's value.
        if (reader.TokenType == JsonToken.Boolean || reader.TokenType == JsonToken.Null)
        {
            return reader.Value ?? existingValue;
        }

        while (reader.TokenType != JsonToken.Integer)
        {
            reader.Read();
        }

        // Json.NET reads integers as Int64; any nonzero value becomes true.
        int intVal = Convert.ToInt32(reader.Value); // converting int64 to int32
        return Convert.ToBoolean(intVal);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // true is written as 1 and false as 0.
        int intVal = Convert.ToInt32((Boolean)value);
        writer.WriteValue(intVal);
    }
}
