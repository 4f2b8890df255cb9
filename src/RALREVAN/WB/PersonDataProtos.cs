/*
 * Declares six protobuf message classes for saving persons, their AI state and the person manager.
 * Each keeps one shared parser and finds its MessageDescriptor by position in
 * PersonReflection.Descriptor.MessageTypes.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace RALREVAN.WB {
  #region Messages
  public sealed partial class AIStateManagerData : pb::IMessage<AIStateManagerData> {
    /// <summary>
    /// The factory makes an empty message that the parser then fills. The same static parser is
    /// shared by every caller, and PersonReflection registers it for this type.
    /// </summary>
    private static readonly pb::MessageParser<AIStateManagerData> _parser = new pb::MessageParser<AIStateManagerData>(() => new AIStateManagerData());
    public static pb::MessageParser<AIStateManagerData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 0 must match the first GeneratedClrTypeInfo entry in PersonReflection; all six classes
      // in this file depend on that ordering.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[0]; }
    }
  }

  public sealed partial class PersonAIData : pb::IMessage<PersonAIData> {
    private static readonly pb::MessageParser<PersonAIData> _parser = new pb::MessageParser<PersonAIData>(() => new PersonAIData());
    public static pb::MessageParser<PersonAIData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 1 pairs with the second entry, whose property names include TypeID, ActionTypeIDs,
      // QueuedActions and the current object and node values.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[1]; }
    }
  }

  public sealed partial class PersonAIResidentData : pb::IMessage<PersonAIResidentData> {
    private static readonly pb::MessageParser<PersonAIResidentData> _parser = new pb::MessageParser<PersonAIResidentData>(() => new PersonAIResidentData());
    public static pb::MessageParser<PersonAIResidentData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 2 pairs with the entry listing StateManager, HasHome and HomeUniqueInstanceID.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[2]; }
    }
  }

  public sealed partial class PersonData : pb::IMessage<PersonData> {
    /// <summary>
    /// PersonData is the message Person.WriteData fills and Person.ReadDataImpl reads back.
    /// </summary>
    private static readonly pb::MessageParser<PersonData> _parser = new pb::MessageParser<PersonData>(() => new PersonData());
    public static pb::MessageParser<PersonData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 3 pairs with the fourth entry, whose property list matches the fields
      // Person.WriteData sets.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[3]; }
    }
  }

  public sealed partial class PersonManagerData : pb::IMessage<PersonManagerData> {
    private static readonly pb::MessageParser<PersonManagerData> _parser = new pb::MessageParser<PersonManagerData>(() => new PersonManagerData());
    public static pb::MessageParser<PersonManagerData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 4 pairs with the entry listing PersonTypes and Persons.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[4]; }
    }
  }

  public sealed partial class InteractiveActionData : pb::IMessage<InteractiveActionData> {
    private static readonly pb::MessageParser<InteractiveActionData> _parser = new pb::MessageParser<InteractiveActionData>(() => new InteractiveActionData());
    public static pb::MessageParser<InteractiveActionData> Parser { get { return _parser; } }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Index 5 is the last entry; inserting an entry before it in PersonReflection would shift
      // this index and pair the class with another message's fields.
      get { return global::RALREVAN.WB.PersonReflection.Descriptor.MessageTypes[5]; }
    }
  }

  #endregion

}

#endregion Designer generated code
