/*
 * Supplies the protobuf FileDescriptor for RatingsPromptManagerData, a message exposed through the
 * AskedForRating and DisallowRatingPrompt properties. Its static constructor builds the descriptor
 * from embedded bytes before any member is used, and the Descriptor getter hands back that single
 * shared instance.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

  /// <summary>Summary description RatingsPromptManager.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class RatingsPromptManagerReflection {

    #region Descriptor
    private static pbr::FileDescriptor descriptor;

    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    static RatingsPromptManagerReflection() {
      // The string pieces are joined before Base64 decoding, so a split can fall anywhere in the
      // encoded text without changing the resulting bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch9HYW1lL1JhdGluZ3NQcm9tcHRNYW5hZ2VyLnByb3RvEgRHYW1lIlAKGFJh",
            "dGluZ3NQcm9tcHRNYW5hZ2VyRGF0YRIWCg5hc2tlZEZvclJhdGluZxgBIAEo",
            "CBIcChRkaXNhbGxvd1JhdGluZ1Byb21wdBgCIAEoCGIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Game.RatingsPromptManagerData), global::Game.RatingsPromptManagerData.Parser, new[]{ "AskedForRating", "DisallowRatingPrompt" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
