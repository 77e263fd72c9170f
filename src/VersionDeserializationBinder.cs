using System;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Binds the game's own types in a save to this build's assembly whatever assembly version the save
/// names, so saves written by older builds still load. Other types (returned null) bind as usual.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
    public override Type BindToType(string assemblyName, string typeName)
    {
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
        {
            assemblyName = Assembly.GetExecutingAssembly().FullName;
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
        return null;
    }
}
