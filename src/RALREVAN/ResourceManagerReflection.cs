/*
 * Builds the protobuf file descriptor for the ResourceManager schema once per process and exposes
 * it through a static property. The static constructor decodes an embedded serialized descriptor
 * and links it to the ResourceCollection descriptor it depends on, which builds that one first. It
 * also registers ResourceManagerData with its parser and property names.
 */
using pbr = global::Google.Protobuf.Reflection;

#region Designer generated code
namespace RALREVAN {

  /// <summary>Holder for reflection information generated from Base/ResourceManager.proto</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class ResourceManagerReflection {

    #region Descriptor
    /// <summary>File descriptor for Base/ResourceManager.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this first read, so callers always get the
      // built descriptor.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static ResourceManagerReflection() {
      // The pieces are joined and base64-decoded into serialized descriptor bytes; a malformed
      // piece throws a FormatException, surfacing as a TypeInitializationException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChpCYXNlL1Jlc291cmNlTWFuYWdlci5wcm90bxIDTVRMGh1CYXNlL1Jlc291",
            "cmNlQ29sbGVjdGlvbi5wcm90byLaAgoTUmVzb3VyY2VNYW5hZ2VyRGF0YRI3",
            "ChJyZXNvdXJjZUNvbGxlY3Rpb24YASABKAsyGy5NVEwuUmVzb3VyY2VDb2xs",
            "ZWN0aW9uRGF0YRIVCg1yZXNvdXJjZXNTZWVuGAIgAygJEi4KJmtleXNfQ29u",
            "dGV4dHNUb1VuY29uZmlybWVkVHJhbnNhY3Rpb25zGAMgAygJEk0KKHZhbHVl",
            "c19Db250ZXh0c1RvVW5jb25maXJtZWRUcmFuc2FjdGlvbnMYBCADKAsyGy5N",
            "VEwuUmVzb3VyY2VDb2xsZWN0aW9uRGF0YRI0Cix2YWx1ZXNfQ29udGV4dHNU",
            "b1VuY29uZmlybWVkVHJhbnNhY3Rpb25UeXBlcxgFIAMoBRI+CjZ2YWx1ZXNf",
            "Q29udGV4dHNUb1VuY29uZmlybWVkVHJhbnNhY3Rpb25BbHdheXNIb21lV29y",
            "bGQYBiADKAhiBnByb3RvMw=="));
      // The property names map, in order, to the message's fields; the trailing nulls mean no
      // oneofs, nested enums or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::RALREVAN.ResourceCollectionReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::RALREVAN.ResourceManagerData), global::RALREVAN.ResourceManagerData.Parser, new[]{ "ResourceCollection", "ResourcesSeen", "KeysContextsToUnconfirmedTransactions", "ValuesContextsToUnconfirmedTransactions", "ValuesContextsToUnconfirmedTransactionTypes", "ValuesContextsToUnconfirmedTransactionAlwaysHomeWorld" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
