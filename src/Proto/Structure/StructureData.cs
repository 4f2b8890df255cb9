#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Proto.Structure {

  /// <summary>
  /// Emitter holds an ID, an EffectID, two optional Vec2 points, a list of phase strings, a PSOID
  /// integer and a list of CustomProperty messages, all in mutable fields with no locking.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class Emitter : pb::IMessage<Emitter> {
    /// <summary>
    /// The factory lambda gives each parse a fresh empty Emitter, so values from one parse never
    /// carry into the next.
    /// </summary>
    private static readonly pb::MessageParser<Emitter> _parser = new pb::MessageParser<Emitter>(() => new Emitter());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Emitter> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 9 into the reflection descriptor's message list; if that list's order changes
      // without this index changing, another message's descriptor comes back.
      get { return global::Proto.Structure.StructureDataReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Emitter() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Emitter(Emitter other) : this() {
      iD_ = other.iD_;
      effectID_ = other.effectID_;
      // Testing the backing field first keeps a null point null instead of calling Clone on it.
      Center = other.center_ != null ? other.Center.Clone() : null;
      PixelCenter = other.pixelCenter_ != null ? other.PixelCenter.Clone() : null;
      phases_ = other.phases_.Clone();
      pSOID_ = other.pSOID_;
      customProperties_ = other.customProperties_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Emitter Clone() {
      // Goes through the copy constructor; see it for which parts become new objects.
      return new Emitter(this);
    }

    /// <summary>Field number for the "ID" field.</summary>
    public const int IDFieldNumber = 1;
    /// <summary>
    /// Starts empty, not null, and the setter refuses null, so every ID.Length check in this class
    /// can run without a null check.
    /// </summary>
    private string iD_ = "";

    /// <summary>Field number for the "EffectID" field.</summary>
    public const int EffectIDFieldNumber = 2;
    private string effectID_ = "";

    /// <summary>Field number for the "Center" field.</summary>
    public const int CenterFieldNumber = 3;
    private global::Proto.Structure.Vec2 center_;

    /// <summary>Field number for the "PixelCenter" field.</summary>
    public const int PixelCenterFieldNumber = 4;
    private global::Proto.Structure.Vec2 pixelCenter_;

    /// <summary>Field number for the "Phases" field.</summary>
    public const int PhasesFieldNumber = 5;
    /// <summary>
    /// 42 = (5 &lt;&lt; 3) | 2, the tag for field 5 with the length-delimited wire type; each phase
    /// string is written as its own tag, length and bytes.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_phases_codec
        = pb::FieldCodec.ForString(42);
    /// <summary>
    /// Readonly and exposed without a setter: callers change the contents through Phases but can
    /// never replace the list or set it to null. This is why Equals, WriteTo and MergeFrom use it
    /// without null checks.
    /// </summary>
    private readonly pbc::RepeatedField<string> phases_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "PSOID" field.</summary>
    public const int PSOIDFieldNumber = 6;
    private int pSOID_;

    /// <summary>Field number for the "CustomProperties" field.</summary>
    public const int CustomPropertiesFieldNumber = 7;
    private static readonly pb::FieldCodec<global::Proto.Structure.CustomProperty> _repeated_customProperties_codec
        = pb::FieldCodec.ForMessage(58, global::Proto.Structure.CustomProperty.Parser);
    private readonly pbc::RepeatedField<global::Proto.Structure.CustomProperty> customProperties_ = new pbc::RepeatedField<global::Proto.Structure.CustomProperty>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ID {
      get { return iD_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, which keeps the non-null rule for
        // iD_.
        iD_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string EffectID {
      get { return effectID_; }
      set {
        effectID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 Center {
      get { return center_; }
      set {
        // There is no null check: null marks the point as absent, and WriteTo, CalculateSize and
        // GetHashCode then skip field 3.
        center_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 PixelCenter {
      get { return pixelCenter_; }
      set {
        pixelCenter_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> Phases {
      get { return phases_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PSOID {
      get { return pSOID_; }
      set {
        // Zero is the default and is never written, so after a round trip a reader cannot tell
        // PSOID 0 from an unset PSOID.
        pSOID_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Proto.Structure.CustomProperty> CustomProperties {
      get { return customProperties_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A null argument or one of another type becomes null through the as cast, and the typed
      // overload turns that into false.
      return Equals(other as Emitter);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Emitter other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by value. The points go through object.Equals, which treats two nulls as
      // equal, treats null against non-null as unequal, and otherwise calls Vec2's own Equals.
      if (ID != other.ID) return false;
      if (EffectID != other.EffectID) return false;
      if (!object.Equals(Center, other.Center)) return false;
      if (!object.Equals(PixelCenter, other.PixelCenter)) return false;
      // RepeatedField equality compares the count and then each element in order, so the same
      // phases in a different order make two Emitters unequal.
      if(!phases_.Equals(other.phases_)) return false;
      if (PSOID != other.PSOID) return false;
      if(!customProperties_.Equals(other.customProperties_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default. Fields left at
      // defaults add nothing, so two messages that Equals calls equal get the same hash.
      int hash = 1;
      if (ID.Length != 0) hash ^= ID.GetHashCode();
      if (EffectID.Length != 0) hash ^= EffectID.GetHashCode();
      if (center_ != null) hash ^= Center.GetHashCode();
      if (pixelCenter_ != null) hash ^= PixelCenter.GetHashCode();
      hash ^= phases_.GetHashCode();
      if (PSOID != 0) hash ^= PSOID.GetHashCode();
      hash ^= customProperties_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // JsonFormatter.ToDiagnosticString returns JSON text for logs and debugging, not a form
      // meant to be parsed back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (ID.Length != 0) {
        // 10 = (1 << 3) | 2 marks field 1 as length-delimited; WriteString then writes the UTF-8
        // byte count followed by the bytes.
        output.WriteRawTag(10);
        output.WriteString(ID);
      }
      if (EffectID.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(EffectID);
      }
      if (center_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Center);
      }
      if (pixelCenter_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(PixelCenter);
      }
      // An empty list writes nothing; otherwise one tag-42 record is written per string, in list
      // order.
      phases_.WriteTo(output, _repeated_phases_codec);
      if (PSOID != 0) {
        // 48 = (6 << 3) | 0, field 6 with the varint wire type; int32 values go out as varints,
        // and a negative PSOID takes ten bytes.
        output.WriteRawTag(48);
        output.WriteInt32(PSOID);
      }
      customProperties_.WriteTo(output, _repeated_customProperties_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ID.Length != 0) {
        // Every field number here is below 16, so each tag fits in one byte, hence the 1 +. For
        // example, ID "abc" costs 1 tag byte, 1 length byte and 3 data bytes, 5 in all.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ID);
      }
      if (EffectID.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(EffectID);
      }
      if (center_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Center);
      }
      if (pixelCenter_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PixelCenter);
      }
      size += phases_.CalculateSize(_repeated_phases_codec);
      if (PSOID != 0) {
        // ComputeInt32Size returns the varint length: 1 byte for 0 to 127 and 2 bytes for 128 to
        // 16383. So PSOID 300 adds 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PSOID);
      }
      size += customProperties_.CalculateSize(_repeated_customProperties_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Emitter other) {
      // Merging null does nothing rather than throwing.
      if (other == null) {
        return;
      }
      // Non-empty strings and non-zero ints from other overwrite ours, while empty or zero values
      // leave ours unchanged, so a merge can never clear a field.
      if (other.ID.Length != 0) {
        ID = other.ID;
      }
      if (other.EffectID.Length != 0) {
        EffectID = other.EffectID;
      }
      if (other.center_ != null) {
        // When this side has no point, an empty Vec2 is created first and other's values are
        // merged into it, so the two Emitters do not end up sharing other's Vec2 instance.
        if (center_ == null) {
          center_ = new global::Proto.Structure.Vec2();
        }
        Center.MergeFrom(other.Center);
      }
      if (other.pixelCenter_ != null) {
        if (pixelCenter_ == null) {
          pixelCenter_ = new global::Proto.Structure.Vec2();
        }
        PixelCenter.MergeFrom(other.PixelCenter);
      }
      // Lists are appended, not replaced, and duplicates are kept: merging phases [a] into [a]
      // gives [a, a].
      phases_.Add(other.phases_);
      if (other.PSOID != 0) {
        PSOID = other.PSOID;
      }
      customProperties_.Add(other.customProperties_);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop. Any unlisted tag is skipped and its data is dropped, so fields this class does not
      // know are lost on a read-then-write.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // A repeated tag 10 overwrites the earlier value, so the last ID in the stream wins.
            ID = input.ReadString();
            break;
          }
          case 18: {
            EffectID = input.ReadString();
            break;
          }
          case 26: {
            // An existing Center is reused, so a second tag 26 in the same stream merges into the
            // first point instead of replacing it.
            if (center_ == null) {
              center_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(center_);
            break;
          }
          case 34: {
            if (pixelCenter_ == null) {
              pixelCenter_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(pixelCenter_);
            break;
          }
          case 42: {
            // Each tag 42 appends one string, so the list grows with every occurrence in the
            // stream.
            phases_.AddEntriesFrom(input, _repeated_phases_codec);
            break;
          }
          case 48: {
            PSOID = input.ReadInt32();
            break;
          }
          case 58: {
            customProperties_.AddEntriesFrom(input, _repeated_customProperties_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Crossing holds an ID, four optional Vec2 points and three string lists. It follows the same
  /// rules as Emitter for defaults, copying, equality, merging and reading.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class Crossing : pb::IMessage<Crossing> {
    private static readonly pb::MessageParser<Crossing> _parser = new pb::MessageParser<Crossing>(() => new Crossing());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Crossing> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 10 into the reflection descriptor's message list; it must track that list's order.
      get { return global::Proto.Structure.StructureDataReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Crossing() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Crossing(Crossing other) : this() {
      iD_ = other.iD_;
      // Each of the four points is cloned only when present; an absent point stays null in the
      // copy.
      PixelLocation1 = other.pixelLocation1_ != null ? other.PixelLocation1.Clone() : null;
      PixelLocation2 = other.pixelLocation2_ != null ? other.PixelLocation2.Clone() : null;
      PixelLocation1Center = other.pixelLocation1Center_ != null ? other.PixelLocation1Center.Clone() : null;
      PixelLocation2Center = other.pixelLocation2Center_ != null ? other.PixelLocation2Center.Clone() : null;
      phases_ = other.phases_.Clone();
      enableOnVisualIDs_ = other.enableOnVisualIDs_.Clone();
      disableOnVisualIDs_ = other.disableOnVisualIDs_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Crossing Clone() {
      return new Crossing(this);
    }

    /// <summary>Field number for the "ID" field.</summary>
    public const int IDFieldNumber = 1;
    private string iD_ = "";

    /// <summary>Field number for the "PixelLocation1" field.</summary>
    public const int PixelLocation1FieldNumber = 2;
    private global::Proto.Structure.Vec2 pixelLocation1_;

    /// <summary>Field number for the "PixelLocation2" field.</summary>
    public const int PixelLocation2FieldNumber = 3;
    private global::Proto.Structure.Vec2 pixelLocation2_;

    /// <summary>Field number for the "PixelLocation1Center" field.</summary>
    public const int PixelLocation1CenterFieldNumber = 4;
    private global::Proto.Structure.Vec2 pixelLocation1Center_;

    /// <summary>Field number for the "PixelLocation2Center" field.</summary>
    public const int PixelLocation2CenterFieldNumber = 5;
    private global::Proto.Structure.Vec2 pixelLocation2Center_;

    /// <summary>Field number for the "Phases" field.</summary>
    public const int PhasesFieldNumber = 6;
    private static readonly pb::FieldCodec<string> _repeated_phases_codec
        = pb::FieldCodec.ForString(50);
    private readonly pbc::RepeatedField<string> phases_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "EnableOnVisualIDs" field.</summary>
    public const int EnableOnVisualIDsFieldNumber = 7;
    private static readonly pb::FieldCodec<string> _repeated_enableOnVisualIDs_codec
        = pb::FieldCodec.ForString(58);
    private readonly pbc::RepeatedField<string> enableOnVisualIDs_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "DisableOnVisualIDs" field.</summary>
    public const int DisableOnVisualIDsFieldNumber = 8;
    private static readonly pb::FieldCodec<string> _repeated_disableOnVisualIDs_codec
        = pb::FieldCodec.ForString(66);
    private readonly pbc::RepeatedField<string> disableOnVisualIDs_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ID {
      get { return iD_; }
      set {
        iD_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 PixelLocation1 {
      get { return pixelLocation1_; }
      set {
        pixelLocation1_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 PixelLocation2 {
      get { return pixelLocation2_; }
      set {
        pixelLocation2_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 PixelLocation1Center {
      get { return pixelLocation1Center_; }
      set {
        pixelLocation1Center_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Proto.Structure.Vec2 PixelLocation2Center {
      get { return pixelLocation2Center_; }
      set {
        pixelLocation2Center_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> Phases {
      get { return phases_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> EnableOnVisualIDs {
      get { return enableOnVisualIDs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> DisableOnVisualIDs {
      get { return disableOnVisualIDs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as Crossing);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Crossing other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ID != other.ID) return false;
      // The four points compare through object.Equals, so a point present on one side and null on
      // the other makes the Crossings unequal.
      if (!object.Equals(PixelLocation1, other.PixelLocation1)) return false;
      if (!object.Equals(PixelLocation2, other.PixelLocation2)) return false;
      if (!object.Equals(PixelLocation1Center, other.PixelLocation1Center)) return false;
      if (!object.Equals(PixelLocation2Center, other.PixelLocation2Center)) return false;
      if(!phases_.Equals(other.phases_)) return false;
      if(!enableOnVisualIDs_.Equals(other.enableOnVisualIDs_)) return false;
      if(!disableOnVisualIDs_.Equals(other.disableOnVisualIDs_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // As in Emitter, only non-default fields change the hash, keeping it consistent with Equals.
      if (ID.Length != 0) hash ^= ID.GetHashCode();
      if (pixelLocation1_ != null) hash ^= PixelLocation1.GetHashCode();
      if (pixelLocation2_ != null) hash ^= PixelLocation2.GetHashCode();
      if (pixelLocation1Center_ != null) hash ^= PixelLocation1Center.GetHashCode();
      if (pixelLocation2Center_ != null) hash ^= PixelLocation2Center.GetHashCode();
      hash ^= phases_.GetHashCode();
      hash ^= enableOnVisualIDs_.GetHashCode();
      hash ^= disableOnVisualIDs_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (ID.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ID);
      }
      // The four Vec2 fields are written as nested length-delimited messages with tags 18, 26, 34
      // and 42, one per field number from 2 to 5.
      if (pixelLocation1_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(PixelLocation1);
      }
      if (pixelLocation2_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(PixelLocation2);
      }
      if (pixelLocation1Center_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(PixelLocation1Center);
      }
      if (pixelLocation2Center_ != null) {
        // Tag 42 here is PixelLocation2Center, a submessage, while in Emitter tag 42 is a phase
        // string; tags only have meaning within their own message class.
        output.WriteRawTag(42);
        output.WriteMessage(PixelLocation2Center);
      }
      // The three lists follow the points because their field numbers, 6 to 8, come last.
      phases_.WriteTo(output, _repeated_phases_codec);
      enableOnVisualIDs_.WriteTo(output, _repeated_enableOnVisualIDs_codec);
      disableOnVisualIDs_.WriteTo(output, _repeated_disableOnVisualIDs_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ID.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ID);
      }
      if (pixelLocation1_ != null) {
        // ComputeMessageSize includes the nested message's own length prefix, so the only extra
        // cost is the 1-byte tag.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PixelLocation1);
      }
      if (pixelLocation2_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PixelLocation2);
      }
      if (pixelLocation1Center_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PixelLocation1Center);
      }
      if (pixelLocation2Center_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PixelLocation2Center);
      }
      size += phases_.CalculateSize(_repeated_phases_codec);
      size += enableOnVisualIDs_.CalculateSize(_repeated_enableOnVisualIDs_codec);
      size += disableOnVisualIDs_.CalculateSize(_repeated_disableOnVisualIDs_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Crossing other) {
      if (other == null) {
        return;
      }
      if (other.ID.Length != 0) {
        ID = other.ID;
      }
      // Each point is merged field by field into an existing or newly created Vec2, never shared
      // with other.
      if (other.pixelLocation1_ != null) {
        if (pixelLocation1_ == null) {
          pixelLocation1_ = new global::Proto.Structure.Vec2();
        }
        PixelLocation1.MergeFrom(other.PixelLocation1);
      }
      if (other.pixelLocation2_ != null) {
        if (pixelLocation2_ == null) {
          pixelLocation2_ = new global::Proto.Structure.Vec2();
        }
        PixelLocation2.MergeFrom(other.PixelLocation2);
      }
      if (other.pixelLocation1Center_ != null) {
        if (pixelLocation1Center_ == null) {
          pixelLocation1Center_ = new global::Proto.Structure.Vec2();
        }
        PixelLocation1Center.MergeFrom(other.PixelLocation1Center);
      }
      if (other.pixelLocation2Center_ != null) {
        if (pixelLocation2Center_ == null) {
          pixelLocation2Center_ = new global::Proto.Structure.Vec2();
        }
        PixelLocation2Center.MergeFrom(other.PixelLocation2Center);
      }
      // All three lists are appended in other's order after our existing entries.
      phases_.Add(other.phases_);
      enableOnVisualIDs_.Add(other.enableOnVisualIDs_);
      disableOnVisualIDs_.Add(other.disableOnVisualIDs_);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Same read loop as Emitter: tag 0 ends it, and unknown tags are skipped and discarded.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            ID = input.ReadString();
            break;
          }
          case 18: {
            // A Vec2 is created on the first matching tag; later tags for the same field merge
            // into it.
            if (pixelLocation1_ == null) {
              pixelLocation1_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(pixelLocation1_);
            break;
          }
          case 26: {
            if (pixelLocation2_ == null) {
              pixelLocation2_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(pixelLocation2_);
            break;
          }
          case 34: {
            if (pixelLocation1Center_ == null) {
              pixelLocation1Center_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(pixelLocation1Center_);
            break;
          }
          case 42: {
            if (pixelLocation2Center_ == null) {
              pixelLocation2Center_ = new global::Proto.Structure.Vec2();
            }
            input.ReadMessage(pixelLocation2Center_);
            break;
          }
          case 50: {
            // Each length-delimited record under tags 50, 58 and 66 appends one string to its
            // list.
            phases_.AddEntriesFrom(input, _repeated_phases_codec);
            break;
          }
          case 58: {
            enableOnVisualIDs_.AddEntriesFrom(input, _repeated_enableOnVisualIDs_codec);
            break;
          }
          case 66: {
            disableOnVisualIDs_.AddEntriesFrom(input, _repeated_disableOnVisualIDs_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Path holds a list of node strings, a Weight, a phase list, an ActiveIntervals string, an
  /// ActiveIntervalsList and two visual-ID lists. It has no submessages, so copying and merging
  /// touch only strings, one int and lists.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class Path : pb::IMessage<Path> {
    private static readonly pb::MessageParser<Path> _parser = new pb::MessageParser<Path>(() => new Path());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Path> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 11 into the reflection descriptor's message list; it must track that list's order.
      get { return global::Proto.Structure.StructureDataReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Path() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Path(Path other) : this() {
      // Every list is cloned into a new RepeatedField, so changing the copy's lists leaves the
      // source's lists unchanged.
      nodes_ = other.nodes_.Clone();
      weight_ = other.weight_;
      phases_ = other.phases_.Clone();
      // A plain reference copy is enough because strings are immutable.
      activeIntervals_ = other.activeIntervals_;
      activeIntervalsList_ = other.activeIntervalsList_.Clone();
      enableOnVisualIDs_ = other.enableOnVisualIDs_.Clone();
      disableOnVisualIDs_ = other.disableOnVisualIDs_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Path Clone() {
      return new Path(this);
    }

    /// <summary>Field number for the "Nodes" field.</summary>
    public const int NodesFieldNumber = 1;
    private static readonly pb::FieldCodec<string> _repeated_nodes_codec
        = pb::FieldCodec.ForString(10);
    private readonly pbc::RepeatedField<string> nodes_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "Weight" field.</summary>
    public const int WeightFieldNumber = 2;
    private int weight_;

    /// <summary>Field number for the "Phases" field.</summary>
    public const int PhasesFieldNumber = 3;
    private static readonly pb::FieldCodec<string> _repeated_phases_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> phases_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "ActiveIntervals" field.</summary>
    public const int ActiveIntervalsFieldNumber = 4;
    /// <summary>
    /// ActiveIntervals (field 4) and ActiveIntervalsList (field 5) are stored, compared and written
    /// separately, and nothing here keeps them in agreement.
    /// </summary>
    private string activeIntervals_ = "";

    /// <summary>Field number for the "ActiveIntervalsList" field.</summary>
    public const int ActiveIntervalsListFieldNumber = 5;
    private static readonly pb::FieldCodec<string> _repeated_activeIntervalsList_codec
        = pb::FieldCodec.ForString(42);
    private readonly pbc::RepeatedField<string> activeIntervalsList_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "EnableOnVisualIDs" field.</summary>
    public const int EnableOnVisualIDsFieldNumber = 6;
    private static readonly pb::FieldCodec<string> _repeated_enableOnVisualIDs_codec
        = pb::FieldCodec.ForString(50);
    private readonly pbc::RepeatedField<string> enableOnVisualIDs_ = new pbc::RepeatedField<string>();

    /// <summary>Field number for the "DisableOnVisualIDs" field.</summary>
    public const int DisableOnVisualIDsFieldNumber = 7;
    private static readonly pb::FieldCodec<string> _repeated_disableOnVisualIDs_codec
        = pb::FieldCodec.ForString(58);
    private readonly pbc::RepeatedField<string> disableOnVisualIDs_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> Nodes {
      get { return nodes_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Weight {
      get { return weight_; }
      set {
        weight_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> Phases {
      get { return phases_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ActiveIntervals {
      get { return activeIntervals_; }
      set {
        // Null is refused with ArgumentNullException, so ActiveIntervals.Length is always safe to
        // read.
        activeIntervals_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> ActiveIntervalsList {
      get { return activeIntervalsList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> EnableOnVisualIDs {
      get { return enableOnVisualIDs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> DisableOnVisualIDs {
      get { return disableOnVisualIDs_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as Path);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Path other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Node order matters for equality: [x, y] and [y, x] make two Paths unequal.
      if(!nodes_.Equals(other.nodes_)) return false;
      if (Weight != other.Weight) return false;
      if(!phases_.Equals(other.phases_)) return false;
      if (ActiveIntervals != other.ActiveIntervals) return false;
      if(!activeIntervalsList_.Equals(other.activeIntervalsList_)) return false;
      if(!enableOnVisualIDs_.Equals(other.enableOnVisualIDs_)) return false;
      if(!disableOnVisualIDs_.Equals(other.disableOnVisualIDs_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // List hashes are always XORed in, while Weight and ActiveIntervals add to the hash only
      // when they are not at their defaults.
      hash ^= nodes_.GetHashCode();
      if (Weight != 0) hash ^= Weight.GetHashCode();
      hash ^= phases_.GetHashCode();
      if (ActiveIntervals.Length != 0) hash ^= ActiveIntervals.GetHashCode();
      hash ^= activeIntervalsList_.GetHashCode();
      hash ^= enableOnVisualIDs_.GetHashCode();
      hash ^= disableOnVisualIDs_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Nodes come first because they are field 1; one tag-10 record is written per node, and an
      // empty list writes nothing.
      nodes_.WriteTo(output, _repeated_nodes_codec);
      if (Weight != 0) {
        // 16 = (2 << 3) | 0, field 2 as a varint; a Weight of 0 is omitted entirely.
        output.WriteRawTag(16);
        output.WriteInt32(Weight);
      }
      phases_.WriteTo(output, _repeated_phases_codec);
      if (ActiveIntervals.Length != 0) {
        // 34 = (4 << 3) | 2, a length-delimited string for field 4.
        output.WriteRawTag(34);
        output.WriteString(ActiveIntervals);
      }
      activeIntervalsList_.WriteTo(output, _repeated_activeIntervalsList_codec);
      enableOnVisualIDs_.WriteTo(output, _repeated_enableOnVisualIDs_codec);
      disableOnVisualIDs_.WriteTo(output, _repeated_disableOnVisualIDs_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      size += nodes_.CalculateSize(_repeated_nodes_codec);
      if (Weight != 0) {
        // For example, Weight 5 costs 1 tag byte plus 1 varint byte, 2 in all, while Weight 0
        // costs nothing.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Weight);
      }
      size += phases_.CalculateSize(_repeated_phases_codec);
      if (ActiveIntervals.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ActiveIntervals);
      }
      size += activeIntervalsList_.CalculateSize(_repeated_activeIntervalsList_codec);
      size += enableOnVisualIDs_.CalculateSize(_repeated_enableOnVisualIDs_codec);
      size += disableOnVisualIDs_.CalculateSize(_repeated_disableOnVisualIDs_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Path other) {
      if (other == null) {
        return;
      }
      // Nodes are appended after ours: merging [x, y] into [x] gives [x, x, y].
      nodes_.Add(other.nodes_);
      // A Weight of 0 in other is treated as unset, so a merge cannot reset Weight to zero.
      if (other.Weight != 0) {
        Weight = other.Weight;
      }
      phases_.Add(other.phases_);
      if (other.ActiveIntervals.Length != 0) {
        ActiveIntervals = other.ActiveIntervals;
      }
      activeIntervalsList_.Add(other.activeIntervalsList_);
      enableOnVisualIDs_.Add(other.enableOnVisualIDs_);
      disableOnVisualIDs_.Add(other.disableOnVisualIDs_);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // The read loop ends when ReadTag returns 0; unknown tags are skipped and their data is not
      // kept.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            nodes_.AddEntriesFrom(input, _repeated_nodes_codec);
            break;
          }
          case 16: {
            // ReadInt32 reads a varint and keeps its low 32 bits. When several tag-16 values
            // appear, the last one wins.
            Weight = input.ReadInt32();
            break;
          }
          case 26: {
            phases_.AddEntriesFrom(input, _repeated_phases_codec);
            break;
          }
          case 34: {
            // The last tag-34 string in the stream wins, and the setter's null check always passes
            // here.
            ActiveIntervals = input.ReadString();
            break;
          }
          case 42: {
            // Each tag-42, tag-50 and tag-58 record appends one string to its list, in stream
            // order.
            activeIntervalsList_.AddEntriesFrom(input, _repeated_activeIntervalsList_codec);
            break;
          }
          case 50: {
            enableOnVisualIDs_.AddEntriesFrom(input, _repeated_enableOnVisualIDs_codec);
            break;
          }
          case 58: {
            disableOnVisualIDs_.AddEntriesFrom(input, _repeated_disableOnVisualIDs_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
