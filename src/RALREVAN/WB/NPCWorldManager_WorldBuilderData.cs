using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace RALREVAN.WB {
  #region Messages
  public sealed partial class NPCWorldManager_WorldBuilderData : pb::IMessage<NPCWorldManager_WorldBuilderData> {
    /// <summary>
    /// The parser builds each message through the parameterless constructor, so every parse starts
    /// from a fresh instance that holds its field defaults.
    /// </summary>
    private static readonly pb::MessageParser<NPCWorldManager_WorldBuilderData> _parser = new pb::MessageParser<NPCWorldManager_WorldBuilderData>(() => new NPCWorldManager_WorldBuilderData());
    public static pb::MessageParser<NPCWorldManager_WorldBuilderData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 0 ties this class to the first message type registered in NPCWorldManagerReflection;
      // the order of GeneratedClrTypeInfo entries there must stay in step with this index.
      get { return global::RALREVAN.WB.NPCWorldManagerReflection.Descriptor.MessageTypes[0]; }
    }
  }

  public sealed partial class PersistentData_WorldBuilderData : pb::IMessage<PersistentData_WorldBuilderData> {
    /// <summary>
    /// One shared static parser serves every caller; it holds only the factory delegate, so sharing
    /// it keeps no per-parse state.
    /// </summary>
    private static readonly pb::MessageParser<PersistentData_WorldBuilderData> _parser = new pb::MessageParser<PersistentData_WorldBuilderData>(() => new PersistentData_WorldBuilderData());
    public static pb::MessageParser<PersistentData_WorldBuilderData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 1 must match the second GeneratedClrTypeInfo entry in NPCWorldManagerReflection, or
      // reflection would pair this class with another message's fields.
      get { return global::RALREVAN.WB.NPCWorldManagerReflection.Descriptor.MessageTypes[1]; }
    }
  }

  #endregion

}

#endregion Designer generated code
