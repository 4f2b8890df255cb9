/*
 * Stores and restores building storage state as protobuf messages. BuildingStorageData holds one
 * building's scalar settings, several string-ID lists, a list of PeopleStorageData and three
 * optional nested messages. BuildingStorageManagerData holds a capacity number plus two lists of
 * BuildingStorageData. Each class is written by WriteTo, whose length CalculateSize must predict,
 * and read back by MergeFrom(CodedInputStream), which dispatches on the wire tag. Scalars left at
 * their default (0, false, empty string, 0F) and null sub-messages are never written, hashed or
 * merged, so after a round trip a default value and an absent one look the same.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace RALREVAN.WB {

  #region Messages
  /// <summary>
  /// One building's saved record. Its scalar fields carry no presence flag, so callers cannot tell
  /// a field that was set to zero, false or "" from one that was never set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class BuildingStorageData : pb::IMessage<BuildingStorageData> {
    /// <summary>
    /// The parser builds empty instances through the parameterless constructor and fills them
    /// through MergeFrom(CodedInputStream). BuildingStorageManagerData's list codecs use the same
    /// Parser to read each nested building.
    /// </summary>
    private static readonly pb::MessageParser<BuildingStorageData> _parser = new pb::MessageParser<BuildingStorageData>(() => new BuildingStorageData());
    public static pb::MessageParser<BuildingStorageData> Parser { get { return _parser; } }

    /// <summary>
    /// Looks up entry 1 of the message types in BuildingStorageReflection's file descriptor. The
    /// index must match this message's position in that schema, or reflection and JSON formatting
    /// will describe the wrong message.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::RALREVAN.WB.BuildingStorageReflection.Descriptor.MessageTypes[1]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public BuildingStorageData() {
    }

    /// <summary>
    /// Strings and scalars are assigned directly. Repeated fields go through RepeatedField.Clone,
    /// and each non-null sub-message is cloned, so the copy does not hold the source's lists or
    /// nested message objects. A null sub-message in other stays null here.
    /// </summary>
    public BuildingStorageData(BuildingStorageData other) : this() {
      uniqueWorldObjectID_ = other.uniqueWorldObjectID_;
      level_ = other.level_;
      subLevel_ = other.subLevel_;
      selectedDecalVisualIDs_ = other.selectedDecalVisualIDs_.Clone();
      storedPeople_ = other.storedPeople_.Clone();
      UpgradeCost = other.upgradeCost_ != null ? other.UpgradeCost.Clone() : null;
      UpgradeReward = other.upgradeReward_ != null ? other.UpgradeReward.Clone() : null;
      nextSelectableDecalsVisualIDs_ = other.nextSelectableDecalsVisualIDs_.Clone();
      momentPhaseComplete_ = other.momentPhaseComplete_;
      unactivated_ = other.unactivated_;
      ResourceGenerator = other.resourceGenerator_ != null ? other.ResourceGenerator.Clone() : null;
      artConfigIndex_ = other.artConfigIndex_;
      uniqueInstanceID_ = other.uniqueInstanceID_;
      interactiveDecorationInstanceID_ = other.interactiveDecorationInstanceID_;
      productionStructureInstanceID_ = other.productionStructureInstanceID_;
      state_ = other.state_;
      locationIDsInUse_ = other.locationIDsInUse_.Clone();
      visualIDs_ = other.visualIDs_.Clone();
      blockedLocationIds_ = other.blockedLocationIds_.Clone();
      subLevelProgress_ = other.subLevelProgress_;
    }

    public BuildingStorageData Clone() {
      return new BuildingStorageData(this);
    }

    /// <summary>Field number for the "uniqueWorldObjectID" field.</summary>
    public const int UniqueWorldObjectIDFieldNumber = 1;
    /// <summary>
    /// Starts as "" rather than null, and the setter rejects null through CheckNotNull. That keeps
    /// the Length checks in GetHashCode, WriteTo, CalculateSize and MergeFrom from dereferencing
    /// null.
    /// </summary>
    private string uniqueWorldObjectID_ = "";
    public string UniqueWorldObjectID {
      get { return uniqueWorldObjectID_; }
      set {
        uniqueWorldObjectID_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "level" field.</summary>
    public const int LevelFieldNumber = 2;
    private int level_;
    public int Level {
      get { return level_; }
      set {
        level_ = value;
      }
    }

    /// <summary>Field number for the "subLevel" field.</summary>
    public const int SubLevelFieldNumber = 3;
    private int subLevel_;
    public int SubLevel {
      get { return subLevel_; }
      set {
        subLevel_ = value;
      }
    }

    /// <summary>Field number for the "selectedDecalVisualIDs" field.</summary>
    public const int SelectedDecalVisualIDsFieldNumber = 4;
    /// <summary>
    /// Tag 34 = (field 4 &lt;&lt; 3) | wire type 2 (length-delimited). Each string in the list is
    /// written as its own tagged entry.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_selectedDecalVisualIDs_codec
        = pb::FieldCodec.ForString(34);
    private readonly pbc::RepeatedField<string> selectedDecalVisualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> SelectedDecalVisualIDs {
      get { return selectedDecalVisualIDs_; }
    }

    /// <summary>Field number for the "storedPeople" field.</summary>
    public const int StoredPeopleFieldNumber = 5;
    /// <summary>
    /// Tag 42 = (5 &lt;&lt; 3) | 2. Each element is a separate length-delimited record, parsed back
    /// with PeopleStorageData.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::RALREVAN.WB.PeopleStorageData> _repeated_storedPeople_codec
        = pb::FieldCodec.ForMessage(42, global::RALREVAN.WB.PeopleStorageData.Parser);
    private readonly pbc::RepeatedField<global::RALREVAN.WB.PeopleStorageData> storedPeople_ = new pbc::RepeatedField<global::RALREVAN.WB.PeopleStorageData>();
    public pbc::RepeatedField<global::RALREVAN.WB.PeopleStorageData> StoredPeople {
      get { return storedPeople_; }
    }

    /// <summary>Field number for the "upgradeCost" field.</summary>
    public const int UpgradeCostFieldNumber = 6;
    /// <summary>
    /// Null means absent. Only a non-null value is written, hashed or merged, and assigning null
    /// through the setter clears the field.
    /// </summary>
    private global::RALREVAN.ResourceCollectionData upgradeCost_;
    public global::RALREVAN.ResourceCollectionData UpgradeCost {
      get { return upgradeCost_; }
      set {
        upgradeCost_ = value;
      }
    }

    /// <summary>Field number for the "upgradeReward" field.</summary>
    public const int UpgradeRewardFieldNumber = 7;
    private global::RALREVAN.ResourceCollectionData upgradeReward_;
    public global::RALREVAN.ResourceCollectionData UpgradeReward {
      get { return upgradeReward_; }
      set {
        upgradeReward_ = value;
      }
    }

    /// <summary>Field number for the "nextSelectableDecalsVisualIDs" field.</summary>
    public const int NextSelectableDecalsVisualIDsFieldNumber = 8;
    /// <summary>
    /// Tag 66 = (8 &lt;&lt; 3) | 2, one tagged entry per string.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_nextSelectableDecalsVisualIDs_codec
        = pb::FieldCodec.ForString(66);
    private readonly pbc::RepeatedField<string> nextSelectableDecalsVisualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> NextSelectableDecalsVisualIDs {
      get { return nextSelectableDecalsVisualIDs_; }
    }

    /// <summary>Field number for the "momentPhaseComplete" field.</summary>
    public const int MomentPhaseCompleteFieldNumber = 9;
    private int momentPhaseComplete_;
    public int MomentPhaseComplete {
      get { return momentPhaseComplete_; }
      set {
        momentPhaseComplete_ = value;
      }
    }

    /// <summary>Field number for the "unactivated" field.</summary>
    public const int UnactivatedFieldNumber = 10;
    private bool unactivated_;
    public bool Unactivated {
      get { return unactivated_; }
      set {
        unactivated_ = value;
      }
    }

    /// <summary>Field number for the "resourceGenerator" field.</summary>
    public const int ResourceGeneratorFieldNumber = 11;
    /// <summary>
    /// Optional like UpgradeCost: null is absent. MergeFrom and parsing create an empty instance
    /// before merging into it.
    /// </summary>
    private global::RALREVAN.WB.BuildingResourceGeneratorData resourceGenerator_;
    public global::RALREVAN.WB.BuildingResourceGeneratorData ResourceGenerator {
      get { return resourceGenerator_; }
      set {
        resourceGenerator_ = value;
      }
    }

    /// <summary>Field number for the "artConfigIndex" field.</summary>
    public const int ArtConfigIndexFieldNumber = 12;
    private int artConfigIndex_;
    public int ArtConfigIndex {
      get { return artConfigIndex_; }
      set {
        artConfigIndex_ = value;
      }
    }

    /// <summary>Field number for the "uniqueInstanceID" field.</summary>
    public const int UniqueInstanceIDFieldNumber = 13;
    private int uniqueInstanceID_;
    public int UniqueInstanceID {
      get { return uniqueInstanceID_; }
      set {
        uniqueInstanceID_ = value;
      }
    }

    /// <summary>Field number for the "interactiveDecorationInstanceID" field.</summary>
    public const int InteractiveDecorationInstanceIDFieldNumber = 14;
    private int interactiveDecorationInstanceID_;
    public int InteractiveDecorationInstanceID {
      get { return interactiveDecorationInstanceID_; }
      set {
        interactiveDecorationInstanceID_ = value;
      }
    }

    /// <summary>Field number for the "productionStructureInstanceID" field.</summary>
    public const int ProductionStructureInstanceIDFieldNumber = 15;
    private int productionStructureInstanceID_;
    public int ProductionStructureInstanceID {
      get { return productionStructureInstanceID_; }
      set {
        productionStructureInstanceID_ = value;
      }
    }

    /// <summary>Field number for the "state" field.</summary>
    public const int StateFieldNumber = 16;
    private int state_;
    public int State {
      get { return state_; }
      set {
        state_ = value;
      }
    }

    /// <summary>Field number for the "locationIDsInUse" field.</summary>
    public const int LocationIDsInUseFieldNumber = 17;
    /// <summary>
    /// Tag 138 = (17 &lt;&lt; 3) | 2. Because it exceeds 127, this tag takes two varint bytes on
    /// the wire, unlike the one-byte tags of fields 1 to 15.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_locationIDsInUse_codec
        = pb::FieldCodec.ForString(138);
    private readonly pbc::RepeatedField<string> locationIDsInUse_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> LocationIDsInUse {
      get { return locationIDsInUse_; }
    }

    /// <summary>Field number for the "visualIDs" field.</summary>
    public const int VisualIDsFieldNumber = 18;
    /// <summary>
    /// Tag 146 = (18 &lt;&lt; 3) | 2, also a two-byte varint tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_visualIDs_codec
        = pb::FieldCodec.ForString(146);
    private readonly pbc::RepeatedField<string> visualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> VisualIDs {
      get { return visualIDs_; }
    }

    /// <summary>Field number for the "blockedLocationIds" field.</summary>
    public const int BlockedLocationIdsFieldNumber = 19;
    /// <summary>
    /// Tag 154 = (19 &lt;&lt; 3) | 2, also a two-byte varint tag.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_blockedLocationIds_codec
        = pb::FieldCodec.ForString(154);
    private readonly pbc::RepeatedField<string> blockedLocationIds_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> BlockedLocationIds {
      get { return blockedLocationIds_; }
    }

    /// <summary>Field number for the "subLevelProgress" field.</summary>
    public const int SubLevelProgressFieldNumber = 20;
    /// <summary>
    /// Field 20 uses wire type 5 (fixed 32-bit). Any non-zero value costs exactly four data bytes,
    /// which is why CalculateSize adds a constant for it.
    /// </summary>
    private float subLevelProgress_;
    public float SubLevelProgress {
      get { return subLevelProgress_; }
      set {
        subLevelProgress_ = value;
      }
    }

    /// <summary>
    /// A null argument, or an object of another type, reaches the typed overload as null, which
    /// returns false.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as BuildingStorageData);
    }

    /// <summary>
    /// Compares all twenty fields after the null and same-reference shortcuts. Repeated fields
    /// compare element by element in order, so the same IDs in another order are unequal.
    /// Sub-messages compare through object.Equals, so two nulls match.
    /// </summary>
    public bool Equals(BuildingStorageData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (UniqueWorldObjectID != other.UniqueWorldObjectID) return false;
      if (Level != other.Level) return false;
      if (SubLevel != other.SubLevel) return false;
      if(!selectedDecalVisualIDs_.Equals(other.selectedDecalVisualIDs_)) return false;
      if(!storedPeople_.Equals(other.storedPeople_)) return false;
      if (!object.Equals(UpgradeCost, other.UpgradeCost)) return false;
      if (!object.Equals(UpgradeReward, other.UpgradeReward)) return false;
      if(!nextSelectableDecalsVisualIDs_.Equals(other.nextSelectableDecalsVisualIDs_)) return false;
      if (MomentPhaseComplete != other.MomentPhaseComplete) return false;
      if (Unactivated != other.Unactivated) return false;
      if (!object.Equals(ResourceGenerator, other.ResourceGenerator)) return false;
      if (ArtConfigIndex != other.ArtConfigIndex) return false;
      if (UniqueInstanceID != other.UniqueInstanceID) return false;
      if (InteractiveDecorationInstanceID != other.InteractiveDecorationInstanceID) return false;
      if (ProductionStructureInstanceID != other.ProductionStructureInstanceID) return false;
      if (State != other.State) return false;
      if(!locationIDsInUse_.Equals(other.locationIDsInUse_)) return false;
      if(!visualIDs_.Equals(other.visualIDs_)) return false;
      if(!blockedLocationIds_.Equals(other.blockedLocationIds_)) return false;
      if (SubLevelProgress != other.SubLevelProgress) return false;
      return true;
    }

    /// <summary>
    /// Starts at 1 and XORs in each field's hash. Default scalars and null sub-messages are
    /// skipped, while repeated fields are always mixed in. XOR lets values cancel: Level = 3 and
    /// SubLevel = 3 give 1 ^ 3 ^ 3 = 1, the same as an all-default message. Such collisions are
    /// allowed, because only equal messages need equal hashes. A field added to Equals must also be
    /// added here.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (UniqueWorldObjectID.Length != 0) hash ^= UniqueWorldObjectID.GetHashCode();
      if (Level != 0) hash ^= Level.GetHashCode();
      if (SubLevel != 0) hash ^= SubLevel.GetHashCode();
      hash ^= selectedDecalVisualIDs_.GetHashCode();
      hash ^= storedPeople_.GetHashCode();
      if (upgradeCost_ != null) hash ^= UpgradeCost.GetHashCode();
      if (upgradeReward_ != null) hash ^= UpgradeReward.GetHashCode();
      hash ^= nextSelectableDecalsVisualIDs_.GetHashCode();
      if (MomentPhaseComplete != 0) hash ^= MomentPhaseComplete.GetHashCode();
      if (Unactivated != false) hash ^= Unactivated.GetHashCode();
      if (resourceGenerator_ != null) hash ^= ResourceGenerator.GetHashCode();
      if (ArtConfigIndex != 0) hash ^= ArtConfigIndex.GetHashCode();
      if (UniqueInstanceID != 0) hash ^= UniqueInstanceID.GetHashCode();
      if (InteractiveDecorationInstanceID != 0) hash ^= InteractiveDecorationInstanceID.GetHashCode();
      if (ProductionStructureInstanceID != 0) hash ^= ProductionStructureInstanceID.GetHashCode();
      if (State != 0) hash ^= State.GetHashCode();
      hash ^= locationIDsInUse_.GetHashCode();
      hash ^= visualIDs_.GetHashCode();
      hash ^= blockedLocationIds_.GetHashCode();
      if (SubLevelProgress != 0F) hash ^= SubLevelProgress.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Renders the message as JSON through JsonFormatter.ToDiagnosticString, for logging and
    /// debugging.
    /// </summary>
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes the present fields in ascending field-number order, each as a fixed tag followed by
    /// its value. A parent that embeds this message writes CalculateSize's result as a length
    /// prefix before calling this, so the two methods must be changed together or nested data will
    /// misparse.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (UniqueWorldObjectID.Length != 0) {
        // Tag 10 = (1 << 3) | 2. WriteString writes the UTF-8 byte length, then the bytes.
        output.WriteRawTag(10);
        output.WriteString(UniqueWorldObjectID);
      }
      if (Level != 0) {
        // Tag 16 = (2 << 3) | 0, a varint. A negative Int32 is written as a ten-byte varint.
        output.WriteRawTag(16);
        output.WriteInt32(Level);
      }
      if (SubLevel != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(SubLevel);
      }
      selectedDecalVisualIDs_.WriteTo(output, _repeated_selectedDecalVisualIDs_codec);
      storedPeople_.WriteTo(output, _repeated_storedPeople_codec);
      if (upgradeCost_ != null) {
        // Tag 50 = (6 << 3) | 2. WriteMessage writes the sub-message's size and then its contents.
        output.WriteRawTag(50);
        output.WriteMessage(UpgradeCost);
      }
      if (upgradeReward_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(UpgradeReward);
      }
      nextSelectableDecalsVisualIDs_.WriteTo(output, _repeated_nextSelectableDecalsVisualIDs_codec);
      if (MomentPhaseComplete != 0) {
        output.WriteRawTag(72);
        output.WriteInt32(MomentPhaseComplete);
      }
      if (Unactivated != false) {
        // Tag 80 = (10 << 3) | 0. The bool goes out as a one-byte varint.
        output.WriteRawTag(80);
        output.WriteBool(Unactivated);
      }
      if (resourceGenerator_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(ResourceGenerator);
      }
      if (ArtConfigIndex != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(ArtConfigIndex);
      }
      if (UniqueInstanceID != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(UniqueInstanceID);
      }
      if (InteractiveDecorationInstanceID != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(InteractiveDecorationInstanceID);
      }
      if (ProductionStructureInstanceID != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(ProductionStructureInstanceID);
      }
      if (State != 0) {
        // Tag 16 << 3 = 128 does not fit in seven bits, so it is written as two varint bytes: 128
        // (low bits zero with the continuation bit set), then 1.
        output.WriteRawTag(128, 1);
        output.WriteInt32(State);
      }
      locationIDsInUse_.WriteTo(output, _repeated_locationIDsInUse_codec);
      visualIDs_.WriteTo(output, _repeated_visualIDs_codec);
      blockedLocationIds_.WriteTo(output, _repeated_blockedLocationIds_codec);
      if (SubLevelProgress != 0F) {
        // Tag (20 << 3) | 5 = 165 encodes as the varint bytes 165 and 1, followed by the float's
        // four little-endian bytes.
        output.WriteRawTag(165, 1);
        output.WriteFloat(SubLevelProgress);
      }
    }

    /// <summary>
    /// Sums the tag bytes and the encoded value size for each present field. Fields 1 to 15 use a
    /// one-byte tag, and fields 16 and 20 use two. For example, Level = 300 contributes 1 + 2 = 3
    /// bytes, because 300 needs two varint bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (UniqueWorldObjectID.Length != 0) {
        // ComputeStringSize includes the length prefix, so "abc" costs 1 tag + 1 length + 3 data =
        // 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(UniqueWorldObjectID);
      }
      if (Level != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Level);
      }
      if (SubLevel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SubLevel);
      }
      // A repeated field adds its tag once per element plus each element's size. An empty list
      // contributes 0.
      size += selectedDecalVisualIDs_.CalculateSize(_repeated_selectedDecalVisualIDs_codec);
      size += storedPeople_.CalculateSize(_repeated_storedPeople_codec);
      if (upgradeCost_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpgradeCost);
      }
      if (upgradeReward_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpgradeReward);
      }
      size += nextSelectableDecalsVisualIDs_.CalculateSize(_repeated_nextSelectableDecalsVisualIDs_codec);
      if (MomentPhaseComplete != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MomentPhaseComplete);
      }
      if (Unactivated != false) {
        // One tag byte plus one byte for the bool varint.
        size += 1 + 1;
      }
      if (resourceGenerator_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResourceGenerator);
      }
      if (ArtConfigIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ArtConfigIndex);
      }
      if (UniqueInstanceID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UniqueInstanceID);
      }
      if (InteractiveDecorationInstanceID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(InteractiveDecorationInstanceID);
      }
      if (ProductionStructureInstanceID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ProductionStructureInstanceID);
      }
      if (State != 0) {
        // Two tag bytes, because tag 128 needs a two-byte varint, as in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(State);
      }
      size += locationIDsInUse_.CalculateSize(_repeated_locationIDsInUse_codec);
      size += visualIDs_.CalculateSize(_repeated_visualIDs_codec);
      size += blockedLocationIds_.CalculateSize(_repeated_blockedLocationIds_codec);
      if (SubLevelProgress != 0F) {
        // Two tag bytes plus the fixed four-byte float, whatever the value.
        size += 2 + 4;
      }
      return size;
    }

    /// <summary>
    /// A null other is ignored. Non-default scalars in other overwrite this one, lists are appended
    /// and sub-messages merge recursively. A default in other never overwrites, so merging cannot
    /// reset Level from 5 to 0, and merging the same source twice duplicates its list entries.
    /// </summary>
    public void MergeFrom(BuildingStorageData other) {
      if (other == null) {
        return;
      }
      if (other.UniqueWorldObjectID.Length != 0) {
        UniqueWorldObjectID = other.UniqueWorldObjectID;
      }
      if (other.Level != 0) {
        Level = other.Level;
      }
      if (other.SubLevel != 0) {
        SubLevel = other.SubLevel;
      }
      // Appends rather than replaces: a current list of ["a"] merged with ["a", "b"] becomes ["a",
      // "a", "b"].
      selectedDecalVisualIDs_.Add(other.selectedDecalVisualIDs_);
      storedPeople_.Add(other.storedPeople_);
      if (other.upgradeCost_ != null) {
        // An empty target is created first, so other's fields are merged into a new instance
        // instead of this message taking other's sub-message object.
        if (upgradeCost_ == null) {
          upgradeCost_ = new global::RALREVAN.ResourceCollectionData();
        }
        UpgradeCost.MergeFrom(other.UpgradeCost);
      }
      if (other.upgradeReward_ != null) {
        if (upgradeReward_ == null) {
          upgradeReward_ = new global::RALREVAN.ResourceCollectionData();
        }
        UpgradeReward.MergeFrom(other.UpgradeReward);
      }
      nextSelectableDecalsVisualIDs_.Add(other.nextSelectableDecalsVisualIDs_);
      if (other.MomentPhaseComplete != 0) {
        MomentPhaseComplete = other.MomentPhaseComplete;
      }
      if (other.Unactivated != false) {
        Unactivated = other.Unactivated;
      }
      if (other.resourceGenerator_ != null) {
        if (resourceGenerator_ == null) {
          resourceGenerator_ = new global::RALREVAN.WB.BuildingResourceGeneratorData();
        }
        ResourceGenerator.MergeFrom(other.ResourceGenerator);
      }
      if (other.ArtConfigIndex != 0) {
        ArtConfigIndex = other.ArtConfigIndex;
      }
      if (other.UniqueInstanceID != 0) {
        UniqueInstanceID = other.UniqueInstanceID;
      }
      if (other.InteractiveDecorationInstanceID != 0) {
        InteractiveDecorationInstanceID = other.InteractiveDecorationInstanceID;
      }
      if (other.ProductionStructureInstanceID != 0) {
        ProductionStructureInstanceID = other.ProductionStructureInstanceID;
      }
      if (other.State != 0) {
        State = other.State;
      }
      locationIDsInUse_.Add(other.locationIDsInUse_);
      visualIDs_.Add(other.visualIDs_);
      blockedLocationIds_.Add(other.blockedLocationIds_);
      if (other.SubLevelProgress != 0F) {
        SubLevelProgress = other.SubLevelProgress;
      }
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. The case labels are the same full
    /// tag values that WriteTo emits. Unknown tags are skipped rather than rejected, so input
    /// carrying extra fields still loads. Parsing into a non-empty instance appends to its lists
    /// and merges into its sub-messages rather than clearing them first.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            UniqueWorldObjectID = input.ReadString();
            break;
          }
          case 16: {
            Level = input.ReadInt32();
            break;
          }
          case 24: {
            SubLevel = input.ReadInt32();
            break;
          }
          case 34: {
            // AddEntriesFrom reads the element for this tag plus any directly following elements
            // with the same tag.
            selectedDecalVisualIDs_.AddEntriesFrom(input, _repeated_selectedDecalVisualIDs_codec);
            break;
          }
          case 42: {
            storedPeople_.AddEntriesFrom(input, _repeated_storedPeople_codec);
            break;
          }
          case 50: {
            // Created lazily. If the field appears more than once in the stream, later occurrences
            // merge into this same instance instead of replacing it.
            if (upgradeCost_ == null) {
              upgradeCost_ = new global::RALREVAN.ResourceCollectionData();
            }
            input.ReadMessage(upgradeCost_);
            break;
          }
          case 58: {
            if (upgradeReward_ == null) {
              upgradeReward_ = new global::RALREVAN.ResourceCollectionData();
            }
            input.ReadMessage(upgradeReward_);
            break;
          }
          case 66: {
            nextSelectableDecalsVisualIDs_.AddEntriesFrom(input, _repeated_nextSelectableDecalsVisualIDs_codec);
            break;
          }
          case 72: {
            MomentPhaseComplete = input.ReadInt32();
            break;
          }
          case 80: {
            Unactivated = input.ReadBool();
            break;
          }
          case 90: {
            if (resourceGenerator_ == null) {
              resourceGenerator_ = new global::RALREVAN.WB.BuildingResourceGeneratorData();
            }
            input.ReadMessage(resourceGenerator_);
            break;
          }
          case 96: {
            ArtConfigIndex = input.ReadInt32();
            break;
          }
          case 104: {
            UniqueInstanceID = input.ReadInt32();
            break;
          }
          case 112: {
            InteractiveDecorationInstanceID = input.ReadInt32();
            break;
          }
          case 120: {
            ProductionStructureInstanceID = input.ReadInt32();
            break;
          }
          // Matches the full decoded tag value 128, not a raw byte; ReadTag assembles the two-byte
          // varint first.
          case 128: {
            State = input.ReadInt32();
            break;
          }
          case 138: {
            locationIDsInUse_.AddEntriesFrom(input, _repeated_locationIDsInUse_codec);
            break;
          }
          case 146: {
            visualIDs_.AddEntriesFrom(input, _repeated_visualIDs_codec);
            break;
          }
          case 154: {
            blockedLocationIds_.AddEntriesFrom(input, _repeated_blockedLocationIds_codec);
            break;
          }
          // Only wire type 5 yields tag 165. Field 20 sent with any other wire type produces a
          // different tag and is skipped by default.
          case 165: {
            SubLevelProgress = input.ReadFloat();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Top-level container. Manually and automatically stored buildings share one element type and
  /// differ only by field number (2 or 3), so the list a building belongs to is carried by the tag
  /// it is written under.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class BuildingStorageManagerData : pb::IMessage<BuildingStorageManagerData> {
    private static readonly pb::MessageParser<BuildingStorageManagerData> _parser = new pb::MessageParser<BuildingStorageManagerData>(() => new BuildingStorageManagerData());
    public static pb::MessageParser<BuildingStorageManagerData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Entry 2 in the same file descriptor's message types, the position just after
      // BuildingStorageData.
      get { return global::RALREVAN.WB.BuildingStorageReflection.Descriptor.MessageTypes[2]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public BuildingStorageManagerData() {
    }

    /// <summary>
    /// Copies the capacity and clones both building lists through RepeatedField.Clone.
    /// </summary>
    public BuildingStorageManagerData(BuildingStorageManagerData other) : this() {
      currentMaxCapacity_ = other.currentMaxCapacity_;
      manuallyStoredBuildings_ = other.manuallyStoredBuildings_.Clone();
      autoStoredBuildings_ = other.autoStoredBuildings_.Clone();
    }

    public BuildingStorageManagerData Clone() {
      return new BuildingStorageManagerData(this);
    }

    /// <summary>Field number for the "currentMaxCapacity" field.</summary>
    public const int CurrentMaxCapacityFieldNumber = 1;
    private int currentMaxCapacity_;
    public int CurrentMaxCapacity {
      get { return currentMaxCapacity_; }
      set {
        currentMaxCapacity_ = value;
      }
    }

    /// <summary>Field number for the "manuallyStoredBuildings" field.</summary>
    public const int ManuallyStoredBuildingsFieldNumber = 2;
    /// <summary>
    /// Tag 18 = (2 &lt;&lt; 3) | 2. Each building is its own length-delimited record, parsed with
    /// BuildingStorageData.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::RALREVAN.WB.BuildingStorageData> _repeated_manuallyStoredBuildings_codec
        = pb::FieldCodec.ForMessage(18, global::RALREVAN.WB.BuildingStorageData.Parser);
    private readonly pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData> manuallyStoredBuildings_ = new pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData>();
    public pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData> ManuallyStoredBuildings {
      get { return manuallyStoredBuildings_; }
    }

    /// <summary>Field number for the "autoStoredBuildings" field.</summary>
    public const int AutoStoredBuildingsFieldNumber = 3;
    /// <summary>
    /// Tag 26 = (3 &lt;&lt; 3) | 2, same element codec as the manual list under a different tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::RALREVAN.WB.BuildingStorageData> _repeated_autoStoredBuildings_codec
        = pb::FieldCodec.ForMessage(26, global::RALREVAN.WB.BuildingStorageData.Parser);
    private readonly pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData> autoStoredBuildings_ = new pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData>();
    public pbc::RepeatedField<global::RALREVAN.WB.BuildingStorageData> AutoStoredBuildings {
      get { return autoStoredBuildings_; }
    }

    public override bool Equals(object other) {
      return Equals(other as BuildingStorageManagerData);
    }

    /// <summary>
    /// Both lists compare element by element in order through BuildingStorageData.Equals, so the
    /// same buildings in another order are unequal.
    /// </summary>
    public bool Equals(BuildingStorageManagerData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CurrentMaxCapacity != other.CurrentMaxCapacity) return false;
      if(!manuallyStoredBuildings_.Equals(other.manuallyStoredBuildings_)) return false;
      if(!autoStoredBuildings_.Equals(other.autoStoredBuildings_)) return false;
      return true;
    }

    /// <summary>
    /// Uses the same XOR scheme as BuildingStorageData; a zero capacity is skipped.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (CurrentMaxCapacity != 0) hash ^= CurrentMaxCapacity.GetHashCode();
      hash ^= manuallyStoredBuildings_.GetHashCode();
      hash ^= autoStoredBuildings_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Each building is written with a length prefix taken from its CalculateSize, then its own
    /// WriteTo, so every nested BuildingStorageData must size itself exactly.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (CurrentMaxCapacity != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(CurrentMaxCapacity);
      }
      manuallyStoredBuildings_.WriteTo(output, _repeated_manuallyStoredBuildings_codec);
      autoStoredBuildings_.WriteTo(output, _repeated_autoStoredBuildings_codec);
    }

    /// <summary>
    /// Example: CurrentMaxCapacity = 10 plus one manually stored building of size 20 gives (1 tag +
    /// 1 value) + (1 tag + 1 length + 20) = 24 bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (CurrentMaxCapacity != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CurrentMaxCapacity);
      }
      size += manuallyStoredBuildings_.CalculateSize(_repeated_manuallyStoredBuildings_codec);
      size += autoStoredBuildings_.CalculateSize(_repeated_autoStoredBuildings_codec);
      return size;
    }

    /// <summary>
    /// A null other is ignored, and a zero capacity in other leaves this one unchanged. Both
    /// building lists are appended, never replaced or de-duplicated.
    /// </summary>
    public void MergeFrom(BuildingStorageManagerData other) {
      if (other == null) {
        return;
      }
      if (other.CurrentMaxCapacity != 0) {
        CurrentMaxCapacity = other.CurrentMaxCapacity;
      }
      manuallyStoredBuildings_.Add(other.manuallyStoredBuildings_);
      autoStoredBuildings_.Add(other.autoStoredBuildings_);
    }

    /// <summary>
    /// Uses the same tag loop as BuildingStorageData's parser. Each building entry is parsed into a
    /// new BuildingStorageData and appended to the list its tag selects.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 8: {
            CurrentMaxCapacity = input.ReadInt32();
            break;
          }
          case 18: {
            manuallyStoredBuildings_.AddEntriesFrom(input, _repeated_manuallyStoredBuildings_codec);
            break;
          }
          case 26: {
            autoStoredBuildings_.AddEntriesFrom(input, _repeated_autoStoredBuildings_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code
