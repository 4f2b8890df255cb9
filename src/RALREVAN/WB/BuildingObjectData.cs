/*
 * Holds one building's saved state as a Protocol Buffers message and converts it to and from the
 * binary wire format. Data comes in through Parser or MergeFrom(CodedInputStream), which reads one
 * tag at a time and routes it to its field. It goes out through WriteTo, whose byte count
 * CalculateSize predicts by testing the same conditions in the same order. Scalars at their
 * default value (0, false or empty string) and null message or wrapper fields are not written, so
 * they read back as defaults. Clone makes a deep copy, while MergeFrom(BuildingObjectData)
 * overlays another instance: non-default scalars overwrite, nested messages merge and lists
 * append.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace RALREVAN.WB {

    /// <summary>
    ///A message containing all the data about an instantiated building
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class BuildingObjectData : pb::IMessage<BuildingObjectData> {
    /// <summary>
    /// One shared parser for all callers; its factory builds an empty instance that the parser then
    /// fills through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<BuildingObjectData> _parser = new pb::MessageParser<BuildingObjectData>(() => new BuildingObjectData());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<BuildingObjectData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 selects the second message type declared in the WorldObjectReflection file
      // descriptor, so the order of messages in that descriptor must match this index.
      get { return global::RALREVAN.WB.WorldObjectReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public BuildingObjectData() {
    }

    /// <summary>
    /// Deep-copy constructor behind Clone: value-type fields, nullable ints and immutable strings
    /// are copied by assignment, while nested messages and repeated lists get their own copies so
    /// later edits to the copy never reach the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public BuildingObjectData(BuildingObjectData other) : this() {
      state_ = other.state_;
      level_ = other.level_;
      subLevel_ = other.subLevel_;
      momentPhaseComplete_ = other.momentPhaseComplete_;
      numTimesUpgradeResourceCalculated_ = other.numTimesUpgradeResourceCalculated_;
      unactivated_ = other.unactivated_;
      momentUpgradeReady_ = other.momentUpgradeReady_;
      // A null nested message stays null rather than becoming an empty message, so the copy keeps
      // the "absent" state that WriteTo and Equals distinguish.
      ResourceGenerator = other.resourceGenerator_ != null ? other.ResourceGenerator.Clone() : null;
      UniqueProductionStructureInstanceID = other.UniqueProductionStructureInstanceID;
      UniqueInteractiveDecorationInstanceID = other.UniqueInteractiveDecorationInstanceID;
      UpgradeCost = other.upgradeCost_ != null ? other.UpgradeCost.Clone() : null;
      // The readonly list field is replaced with a cloned list here, which a constructor is
      // allowed to do even though no setter exists.
      bubbleResources_ = other.bubbleResources_.Clone();
      artConfigIndex_ = other.artConfigIndex_;
      selectedDecalVisualIDs_ = other.selectedDecalVisualIDs_.Clone();
      locationIDsInUse_ = other.locationIDsInUse_.Clone();
      visualIDs_ = other.visualIDs_.Clone();
      blockedLocationIds_ = other.blockedLocationIds_.Clone();
      nextSelectableDecalsVisualIDs_ = other.nextSelectableDecalsVisualIDs_.Clone();
      OBSOLETE0 = other.OBSOLETE0;
      UpgradeReward = other.upgradeReward_ != null ? other.UpgradeReward.Clone() : null;
      obsoleteRushedCurrentlevel_ = other.obsoleteRushedCurrentlevel_;
      alternateCostSpentOnLevel_ = other.alternateCostSpentOnLevel_;
      OBSOLETE1 = other.OBSOLETE1;
      oBSOLETE2_ = other.oBSOLETE2_;
      oBSOLETE3_ = other.oBSOLETE3_;
      oBSOLETE4_ = other.oBSOLETE4_;
      oBSOLETE5_ = other.oBSOLETE5_;
      subLevelProgress_ = other.subLevelProgress_;
    }

    /// <summary>
    /// Creates a deep clone of this object.
    /// </summary>
    /// <returns>
    /// A deep clone of this object.
    /// </returns>
    public BuildingObjectData Clone() {
      // Goes through the copy constructor, so every nested message and list in the result is
      // independent of this instance.
      return new BuildingObjectData(this);
    }

    /// <summary>Field number for the "State" field.</summary>
    public const int StateFieldNumber = 1;
    /// <summary>
    /// Unsigned, so it is written as a plain varint under tag 8 (field 1 shifted left three bits,
    /// wire type 0).
    /// </summary>
    private uint state_;
    public uint State {
      get { return state_; }
      set {
        state_ = value;
      }
    }

    /// <summary>Field number for the "Level" field.</summary>
    public const int LevelFieldNumber = 2;
    private int level_;
    public int Level {
      get { return level_; }
      set {
        level_ = value;
      }
    }

    /// <summary>Field number for the "SubLevel" field.</summary>
    public const int SubLevelFieldNumber = 3;
    private int subLevel_;
    public int SubLevel {
      get { return subLevel_; }
      set {
        subLevel_ = value;
      }
    }

    /// <summary>Field number for the "MomentPhaseComplete" field.</summary>
    public const int MomentPhaseCompleteFieldNumber = 4;
    private int momentPhaseComplete_;
    public int MomentPhaseComplete {
      get { return momentPhaseComplete_; }
      set {
        momentPhaseComplete_ = value;
      }
    }

    /// <summary>Field number for the "NumTimesUpgradeResourceCalculated" field.</summary>
    public const int NumTimesUpgradeResourceCalculatedFieldNumber = 5;
    private int numTimesUpgradeResourceCalculated_;
    public int NumTimesUpgradeResourceCalculated {
      get { return numTimesUpgradeResourceCalculated_; }
      set {
        numTimesUpgradeResourceCalculated_ = value;
      }
    }

    /// <summary>Field number for the "Unactivated" field.</summary>
    public const int UnactivatedFieldNumber = 6;
    private bool unactivated_;
    public bool Unactivated {
      get { return unactivated_; }
      set {
        unactivated_ = value;
      }
    }

    /// <summary>Field number for the "MomentUpgradeReady" field.</summary>
    public const int MomentUpgradeReadyFieldNumber = 7;
    private int momentUpgradeReady_;
    public int MomentUpgradeReady {
      get { return momentUpgradeReady_; }
      set {
        momentUpgradeReady_ = value;
      }
    }

    /// <summary>Field number for the "ResourceGenerator" field.</summary>
    public const int ResourceGeneratorFieldNumber = 8;
    /// <summary>
    /// Null means the field is absent; WriteTo skips it and MergeFrom creates it on demand before
    /// merging into it.
    /// </summary>
    private global::RALREVAN.WB.BuildingResourceGeneratorData resourceGenerator_;
    public global::RALREVAN.WB.BuildingResourceGeneratorData ResourceGenerator {
      get { return resourceGenerator_; }
      set {
        resourceGenerator_ = value;
      }
    }

    /// <summary>Field number for the "UniqueProductionStructureInstanceID" field.</summary>
    public const int UniqueProductionStructureInstanceIDFieldNumber = 9;
    /// <summary>
    /// Codec for a wrapped int under tag 74, which is field 9 shifted left three bits plus wire
    /// type 2 (length-delimited), because the wrapper travels as a small nested message.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_uniqueProductionStructureInstanceID_codec = pb::FieldCodec.ForStructWrapper<int>(74);
    /// <summary>
    /// Nullable so that "not set" (null) and "set to 0" stay distinct; a plain int field could not
    /// tell these apart on the wire.
    /// </summary>
    private int? uniqueProductionStructureInstanceID_;
    public int? UniqueProductionStructureInstanceID {
      get { return uniqueProductionStructureInstanceID_; }
      set {
        uniqueProductionStructureInstanceID_ = value;
      }
    }

    /// <summary>Field number for the "UniqueInteractiveDecorationInstanceID" field.</summary>
    public const int UniqueInteractiveDecorationInstanceIDFieldNumber = 10;
    private static readonly pb::FieldCodec<int?> _single_uniqueInteractiveDecorationInstanceID_codec = pb::FieldCodec.ForStructWrapper<int>(82);
    private int? uniqueInteractiveDecorationInstanceID_;
    public int? UniqueInteractiveDecorationInstanceID {
      get { return uniqueInteractiveDecorationInstanceID_; }
      set {
        uniqueInteractiveDecorationInstanceID_ = value;
      }
    }

    /// <summary>Field number for the "UpgradeCost" field.</summary>
    public const int UpgradeCostFieldNumber = 11;
    private global::RALREVAN.ResourceCollectionData upgradeCost_;
    public global::RALREVAN.ResourceCollectionData UpgradeCost {
      get { return upgradeCost_; }
      set {
        upgradeCost_ = value;
      }
    }

    /// <summary>Field number for the "BubbleResources" field.</summary>
    public const int BubbleResourcesFieldNumber = 12;
    /// <summary>
    /// Tag 98 is field 12 shifted left three bits plus wire type 2; each list element is written as
    /// its own length-delimited message under this tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::RALREVAN.ResourceCollectionData> _repeated_bubbleResources_codec
        = pb::FieldCodec.ForMessage(98, global::RALREVAN.ResourceCollectionData.Parser);
    /// <summary>
    /// Readonly with no setter, so callers change the list's contents but never swap the list;
    /// Clone, MergeFrom and equality all rely on this instance existing and never being null.
    /// </summary>
    private readonly pbc::RepeatedField<global::RALREVAN.ResourceCollectionData> bubbleResources_ = new pbc::RepeatedField<global::RALREVAN.ResourceCollectionData>();
    public pbc::RepeatedField<global::RALREVAN.ResourceCollectionData> BubbleResources {
      get { return bubbleResources_; }
    }

    /// <summary>Field number for the "ArtConfigIndex" field.</summary>
    public const int ArtConfigIndexFieldNumber = 13;
    private int artConfigIndex_;
    public int ArtConfigIndex {
      get { return artConfigIndex_; }
      set {
        artConfigIndex_ = value;
      }
    }

    /// <summary>Field number for the "SelectedDecalVisualIDs" field.</summary>
    public const int SelectedDecalVisualIDsFieldNumber = 14;
    /// <summary>
    /// Tag 114 is field 14 shifted left three bits plus wire type 2; strings are written one per
    /// tag, not packed.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_selectedDecalVisualIDs_codec
        = pb::FieldCodec.ForString(114);
    private readonly pbc::RepeatedField<string> selectedDecalVisualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> SelectedDecalVisualIDs {
      get { return selectedDecalVisualIDs_; }
    }

    /// <summary>Field number for the "LocationIDsInUse" field.</summary>
    public const int LocationIDsInUseFieldNumber = 15;
    private static readonly pb::FieldCodec<string> _repeated_locationIDsInUse_codec
        = pb::FieldCodec.ForString(122);
    private readonly pbc::RepeatedField<string> locationIDsInUse_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> LocationIDsInUse {
      get { return locationIDsInUse_; }
    }

    /// <summary>Field number for the "VisualIDs" field.</summary>
    public const int VisualIDsFieldNumber = 16;
    /// <summary>
    /// Tag 130 is field 16 shifted left three bits plus wire type 2; being above 127 it takes two
    /// varint bytes on the wire, which the codec accounts for.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_visualIDs_codec
        = pb::FieldCodec.ForString(130);
    private readonly pbc::RepeatedField<string> visualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> VisualIDs {
      get { return visualIDs_; }
    }

    /// <summary>Field number for the "BlockedLocationIds" field.</summary>
    public const int BlockedLocationIdsFieldNumber = 17;
    private static readonly pb::FieldCodec<string> _repeated_blockedLocationIds_codec
        = pb::FieldCodec.ForString(138);
    private readonly pbc::RepeatedField<string> blockedLocationIds_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> BlockedLocationIds {
      get { return blockedLocationIds_; }
    }

    /// <summary>Field number for the "NextSelectableDecalsVisualIDs" field.</summary>
    public const int NextSelectableDecalsVisualIDsFieldNumber = 18;
    private static readonly pb::FieldCodec<string> _repeated_nextSelectableDecalsVisualIDs_codec
        = pb::FieldCodec.ForString(146);
    private readonly pbc::RepeatedField<string> nextSelectableDecalsVisualIDs_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> NextSelectableDecalsVisualIDs {
      get { return nextSelectableDecalsVisualIDs_; }
    }

    /// <summary>Field number for the "OBSOLETE0" field.</summary>
    public const int OBSOLETE0FieldNumber = 19;
    /// <summary>
    /// Tag 154 is field 19 shifted left three bits plus wire type 2, another wrapped int handled
    /// like the two earlier wrapper fields.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_oBSOLETE0_codec = pb::FieldCodec.ForStructWrapper<int>(154);
    private int? oBSOLETE0_;
    public int? OBSOLETE0 {
      get { return oBSOLETE0_; }
      set {
        oBSOLETE0_ = value;
      }
    }
    /// <summary>Field number for the "UpgradeReward" field.</summary>
    public const int UpgradeRewardFieldNumber = 20;
    private global::RALREVAN.ResourceCollectionData upgradeReward_;
    public global::RALREVAN.ResourceCollectionData UpgradeReward {
      get { return upgradeReward_; }
      set {
        upgradeReward_ = value;
      }
    }

    /// <summary>Field number for the "ObsoleteRushedCurrentlevel" field.</summary>
    public const int ObsoleteRushedCurrentlevelFieldNumber = 21;
    private bool obsoleteRushedCurrentlevel_;
    public bool ObsoleteRushedCurrentlevel {
      get { return obsoleteRushedCurrentlevel_; }
      set {
        obsoleteRushedCurrentlevel_ = value;
      }
    }

    /// <summary>Field number for the "AlternateCostSpentOnLevel" field.</summary>
    public const int AlternateCostSpentOnLevelFieldNumber = 22;
    /// <summary>
    /// Sixty-four-bit value written as a varint under the two-byte tag (176, 1), since field 22 is
    /// past the one-byte tag range.
    /// </summary>
    private long alternateCostSpentOnLevel_;
    public long AlternateCostSpentOnLevel {
      get { return alternateCostSpentOnLevel_; }
      set {
        alternateCostSpentOnLevel_ = value;
      }
    }
    /// <summary>Field number for the "OBSOLETE1" field.</summary>
    public const int OBSOLETE1FieldNumber = 23;
    /// <summary>
    /// Tag 186 is field 23 shifted left three bits plus wire type 2, the last of the wrapped int
    /// fields.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_oBSOLETE1_codec = pb::FieldCodec.ForStructWrapper<int>(186);
    private int? oBSOLETE1_;
    public int? OBSOLETE1 {
      get { return oBSOLETE1_; }
      set {
        oBSOLETE1_ = value;
      }
    }

    /// <summary>Field number for the "OBSOLETE2" field.</summary>
    public const int OBSOLETE2FieldNumber = 24;
    /// <summary>
    /// Starts as the empty string so that the Length checks in WriteTo, CalculateSize, GetHashCode
    /// and MergeFrom can run without a null test.
    /// </summary>
    private string oBSOLETE2_ = "";
    public string OBSOLETE2 {
      get { return oBSOLETE2_; }
      set {
        // Rejects null with an ArgumentNullException, which keeps the non-null rule the Length
        // checks depend on.
        oBSOLETE2_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "OBSOLETE3" field.</summary>
    public const int OBSOLETE3FieldNumber = 25;
    private string oBSOLETE3_ = "";
    public string OBSOLETE3 {
      get { return oBSOLETE3_; }
      set {
        oBSOLETE3_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "OBSOLETE4" field.</summary>
    public const int OBSOLETE4FieldNumber = 26;
    private string oBSOLETE4_ = "";
    public string OBSOLETE4 {
      get { return oBSOLETE4_; }
      set {
        oBSOLETE4_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "OBSOLETE5" field.</summary>
    public const int OBSOLETE5FieldNumber = 27;
    private long oBSOLETE5_;
    public long OBSOLETE5 {
      get { return oBSOLETE5_; }
      set {
        oBSOLETE5_ = value;
      }
    }

    /// <summary>Field number for the "SubLevelProgress" field.</summary>
    public const int SubLevelProgressFieldNumber = 28;
    /// <summary>
    /// Written as a four-byte fixed32 value under tag 229 (field 28 shifted left three bits plus
    /// wire type 5), so its size never depends on the value.
    /// </summary>
    private float subLevelProgress_;
    public float SubLevelProgress {
      get { return subLevelProgress_; }
      set {
        subLevelProgress_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // A non-BuildingObjectData argument becomes null through the as-cast and so compares
      // unequal.
      return Equals(other as BuildingObjectData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(BuildingObjectData other) {
      // A null argument is never equal, even when every field here holds its default.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same instance is equal at once, so the field comparisons below are skipped.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Each field is compared in field-number order, and the first difference returns false.
      if (State != other.State) return false;
      if (Level != other.Level) return false;
      if (SubLevel != other.SubLevel) return false;
      if (MomentPhaseComplete != other.MomentPhaseComplete) return false;
      if (NumTimesUpgradeResourceCalculated != other.NumTimesUpgradeResourceCalculated) return false;
      if (Unactivated != other.Unactivated) return false;
      if (MomentUpgradeReady != other.MomentUpgradeReady) return false;
      // object.Equals treats two null nested messages as equal, and null against a present but
      // empty message as unequal.
      if (!object.Equals(ResourceGenerator, other.ResourceGenerator)) return false;
      // Lifted comparison on int?: null against 0 counts as different, matching the distinction
      // the wrapper keeps on the wire.
      if (UniqueProductionStructureInstanceID != other.UniqueProductionStructureInstanceID) return false;
      if (UniqueInteractiveDecorationInstanceID != other.UniqueInteractiveDecorationInstanceID) return false;
      if (!object.Equals(UpgradeCost, other.UpgradeCost)) return false;
      // RepeatedField equality compares element by element in order, so the same items in a
      // different order are unequal.
      if(!bubbleResources_.Equals(other.bubbleResources_)) return false;
      if (ArtConfigIndex != other.ArtConfigIndex) return false;
      if(!selectedDecalVisualIDs_.Equals(other.selectedDecalVisualIDs_)) return false;
      if(!locationIDsInUse_.Equals(other.locationIDsInUse_)) return false;
      if(!visualIDs_.Equals(other.visualIDs_)) return false;
      if(!blockedLocationIds_.Equals(other.blockedLocationIds_)) return false;
      if(!nextSelectableDecalsVisualIDs_.Equals(other.nextSelectableDecalsVisualIDs_)) return false;
      if (OBSOLETE0 != other.OBSOLETE0) return false;
      if (!object.Equals(UpgradeReward, other.UpgradeReward)) return false;
      if (ObsoleteRushedCurrentlevel != other.ObsoleteRushedCurrentlevel) return false;
      if (AlternateCostSpentOnLevel != other.AlternateCostSpentOnLevel) return false;
      if (OBSOLETE1 != other.OBSOLETE1) return false;
      if (OBSOLETE2 != other.OBSOLETE2) return false;
      if (OBSOLETE3 != other.OBSOLETE3) return false;
      if (OBSOLETE4 != other.OBSOLETE4) return false;
      if (OBSOLETE5 != other.OBSOLETE5) return false;
      if (SubLevelProgress != other.SubLevelProgress) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field, so two equal messages, which have the same
      // non-default fields, hash alike.
      int hash = 1;
      // Default scalars are skipped, so an instance with State 0 hashes the same as one where
      // State was never touched.
      if (State != 0) hash ^= State.GetHashCode();
      if (Level != 0) hash ^= Level.GetHashCode();
      if (SubLevel != 0) hash ^= SubLevel.GetHashCode();
      if (MomentPhaseComplete != 0) hash ^= MomentPhaseComplete.GetHashCode();
      if (NumTimesUpgradeResourceCalculated != 0) hash ^= NumTimesUpgradeResourceCalculated.GetHashCode();
      if (Unactivated != false) hash ^= Unactivated.GetHashCode();
      if (MomentUpgradeReady != 0) hash ^= MomentUpgradeReady.GetHashCode();
      if (resourceGenerator_ != null) hash ^= ResourceGenerator.GetHashCode();
      // Only a set wrapper contributes; the nullable's hash is that of its int value.
      if (uniqueProductionStructureInstanceID_ != null) hash ^= UniqueProductionStructureInstanceID.GetHashCode();
      if (uniqueInteractiveDecorationInstanceID_ != null) hash ^= UniqueInteractiveDecorationInstanceID.GetHashCode();
      if (upgradeCost_ != null) hash ^= UpgradeCost.GetHashCode();
      // Lists are always mixed in, since an empty list has a fixed hash that two empty lists
      // share.
      hash ^= bubbleResources_.GetHashCode();
      if (ArtConfigIndex != 0) hash ^= ArtConfigIndex.GetHashCode();
      hash ^= selectedDecalVisualIDs_.GetHashCode();
      hash ^= locationIDsInUse_.GetHashCode();
      hash ^= visualIDs_.GetHashCode();
      hash ^= blockedLocationIds_.GetHashCode();
      hash ^= nextSelectableDecalsVisualIDs_.GetHashCode();
      if (oBSOLETE0_ != null) hash ^= OBSOLETE0.GetHashCode();
      if (upgradeReward_ != null) hash ^= UpgradeReward.GetHashCode();
      if (ObsoleteRushedCurrentlevel != false) hash ^= ObsoleteRushedCurrentlevel.GetHashCode();
      if (AlternateCostSpentOnLevel != 0L) hash ^= AlternateCostSpentOnLevel.GetHashCode();
      if (oBSOLETE1_ != null) hash ^= OBSOLETE1.GetHashCode();
      if (OBSOLETE2.Length != 0) hash ^= OBSOLETE2.GetHashCode();
      if (OBSOLETE3.Length != 0) hash ^= OBSOLETE3.GetHashCode();
      if (OBSOLETE4.Length != 0) hash ^= OBSOLETE4.GetHashCode();
      if (OBSOLETE5 != 0L) hash ^= OBSOLETE5.GetHashCode();
      if (SubLevelProgress != 0F) hash ^= SubLevelProgress.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      // Produces a JSON-style text form meant for logs and debugging, not for storage.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes fields in field-number order, each only when non-default or non-null; the same
      // conditions appear in CalculateSize, and the two must stay in step or the output size will
      // not match the prediction.
      if (State != 0) {
        // Tag 8 is field 1 shifted left three bits with wire type 0 (varint).
        output.WriteRawTag(8);
        output.WriteUInt32(State);
      }
      if (Level != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Level);
      }
      if (SubLevel != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(SubLevel);
      }
      if (MomentPhaseComplete != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(MomentPhaseComplete);
      }
      if (NumTimesUpgradeResourceCalculated != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(NumTimesUpgradeResourceCalculated);
      }
      if (Unactivated != false) {
        output.WriteRawTag(48);
        output.WriteBool(Unactivated);
      }
      if (MomentUpgradeReady != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(MomentUpgradeReady);
      }
      if (resourceGenerator_ != null) {
        // Tag 66 is field 8 shifted left three bits plus wire type 2; WriteMessage adds a length
        // prefix before the nested bytes.
        output.WriteRawTag(66);
        output.WriteMessage(ResourceGenerator);
      }
      if (uniqueProductionStructureInstanceID_ != null) {
        // The wrapper codec writes its own tag and the value wrapped as a nested message, so no
        // separate WriteRawTag call is needed here.
        _single_uniqueProductionStructureInstanceID_codec.WriteTagAndValue(output, UniqueProductionStructureInstanceID);
      }
      if (uniqueInteractiveDecorationInstanceID_ != null) {
        _single_uniqueInteractiveDecorationInstanceID_codec.WriteTagAndValue(output, UniqueInteractiveDecorationInstanceID);
      }
      if (upgradeCost_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(UpgradeCost);
      }
      // Writes each element with its own tag; an empty list writes nothing.
      bubbleResources_.WriteTo(output, _repeated_bubbleResources_codec);
      if (ArtConfigIndex != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(ArtConfigIndex);
      }
      selectedDecalVisualIDs_.WriteTo(output, _repeated_selectedDecalVisualIDs_codec);
      locationIDsInUse_.WriteTo(output, _repeated_locationIDsInUse_codec);
      visualIDs_.WriteTo(output, _repeated_visualIDs_codec);
      blockedLocationIds_.WriteTo(output, _repeated_blockedLocationIds_codec);
      nextSelectableDecalsVisualIDs_.WriteTo(output, _repeated_nextSelectableDecalsVisualIDs_codec);
      if (oBSOLETE0_ != null) {
        _single_oBSOLETE0_codec.WriteTagAndValue(output, OBSOLETE0);
      }
      if (upgradeReward_ != null) {
        // Tag 162 (field 20 shifted left three bits plus 2) does not fit in seven bits, so its
        // varint is the two bytes 162 and 1: low seven bits 34 with the continuation bit set, then
        // 1.
        output.WriteRawTag(162, 1);
        output.WriteMessage(UpgradeReward);
      }
      if (ObsoleteRushedCurrentlevel != false) {
        output.WriteRawTag(168, 1);
        output.WriteBool(ObsoleteRushedCurrentlevel);
      }
      if (AlternateCostSpentOnLevel != 0L) {
        output.WriteRawTag(176, 1);
        output.WriteInt64(AlternateCostSpentOnLevel);
      }
      if (oBSOLETE1_ != null) {
        _single_oBSOLETE1_codec.WriteTagAndValue(output, OBSOLETE1);
      }
      if (OBSOLETE2.Length != 0) {
        output.WriteRawTag(194, 1);
        output.WriteString(OBSOLETE2);
      }
      if (OBSOLETE3.Length != 0) {
        output.WriteRawTag(202, 1);
        output.WriteString(OBSOLETE3);
      }
      if (OBSOLETE4.Length != 0) {
        output.WriteRawTag(210, 1);
        output.WriteString(OBSOLETE4);
      }
      if (OBSOLETE5 != 0L) {
        output.WriteRawTag(216, 1);
        output.WriteInt64(OBSOLETE5);
      }
      if (SubLevelProgress != 0F) {
        // Tag 229 as a varint is the bytes 229 and 1, followed by four raw bytes of the float.
        output.WriteRawTag(229, 1);
        output.WriteFloat(SubLevelProgress);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Adds up the exact byte count WriteTo will emit: one byte of tag for fields 1 to 15 and two
      // for fields 16 and up, plus each value's encoded size.
      int size = 0;
      if (State != 0) {
        // For example State 300 costs 1 tag byte plus 2 varint bytes, 3 in total; State 0 costs
        // nothing because it is not written.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(State);
      }
      if (Level != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Level);
      }
      if (SubLevel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SubLevel);
      }
      if (MomentPhaseComplete != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MomentPhaseComplete);
      }
      if (NumTimesUpgradeResourceCalculated != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumTimesUpgradeResourceCalculated);
      }
      if (Unactivated != false) {
        // One tag byte plus one byte for the bool, since true always encodes as a single varint
        // byte.
        size += 1 + 1;
      }
      if (MomentUpgradeReady != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MomentUpgradeReady);
      }
      if (resourceGenerator_ != null) {
        // ComputeMessageSize counts the length prefix as well as the nested message's own bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResourceGenerator);
      }
      if (uniqueProductionStructureInstanceID_ != null) {
        size += _single_uniqueProductionStructureInstanceID_codec.CalculateSizeWithTag(UniqueProductionStructureInstanceID);
      }
      if (uniqueInteractiveDecorationInstanceID_ != null) {
        size += _single_uniqueInteractiveDecorationInstanceID_codec.CalculateSizeWithTag(UniqueInteractiveDecorationInstanceID);
      }
      if (upgradeCost_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpgradeCost);
      }
      size += bubbleResources_.CalculateSize(_repeated_bubbleResources_codec);
      if (ArtConfigIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ArtConfigIndex);
      }
      size += selectedDecalVisualIDs_.CalculateSize(_repeated_selectedDecalVisualIDs_codec);
      size += locationIDsInUse_.CalculateSize(_repeated_locationIDsInUse_codec);
      size += visualIDs_.CalculateSize(_repeated_visualIDs_codec);
      size += blockedLocationIds_.CalculateSize(_repeated_blockedLocationIds_codec);
      size += nextSelectableDecalsVisualIDs_.CalculateSize(_repeated_nextSelectableDecalsVisualIDs_codec);
      if (oBSOLETE0_ != null) {
        size += _single_oBSOLETE0_codec.CalculateSizeWithTag(OBSOLETE0);
      }
      if (upgradeReward_ != null) {
        // Field 20 needs a two-byte tag, hence 2 rather than 1.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UpgradeReward);
      }
      if (ObsoleteRushedCurrentlevel != false) {
        size += 2 + 1;
      }
      if (AlternateCostSpentOnLevel != 0L) {
        size += 2 + pb::CodedOutputStream.ComputeInt64Size(AlternateCostSpentOnLevel);
      }
      if (oBSOLETE1_ != null) {
        size += _single_oBSOLETE1_codec.CalculateSizeWithTag(OBSOLETE1);
      }
      if (OBSOLETE2.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(OBSOLETE2);
      }
      if (OBSOLETE3.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(OBSOLETE3);
      }
      if (OBSOLETE4.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(OBSOLETE4);
      }
      if (OBSOLETE5 != 0L) {
        size += 2 + pb::CodedOutputStream.ComputeInt64Size(OBSOLETE5);
      }
      if (SubLevelProgress != 0F) {
        // Two tag bytes plus four fixed bytes for the float, 6 in total whatever the value.
        size += 2 + 4;
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(BuildingObjectData other) {
      // Merging from null leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // A 0 in the source does not overwrite a value here, because proto3 scalars cannot tell "set
      // to 0" from "unset".
      if (other.State != 0) {
        State = other.State;
      }
      if (other.Level != 0) {
        Level = other.Level;
      }
      if (other.SubLevel != 0) {
        SubLevel = other.SubLevel;
      }
      if (other.MomentPhaseComplete != 0) {
        MomentPhaseComplete = other.MomentPhaseComplete;
      }
      if (other.NumTimesUpgradeResourceCalculated != 0) {
        NumTimesUpgradeResourceCalculated = other.NumTimesUpgradeResourceCalculated;
      }
      if (other.Unactivated != false) {
        Unactivated = other.Unactivated;
      }
      if (other.MomentUpgradeReady != 0) {
        MomentUpgradeReady = other.MomentUpgradeReady;
      }
      // Nested messages merge field by field rather than being replaced, and are created here
      // first if absent.
      if (other.resourceGenerator_ != null) {
        if (resourceGenerator_ == null) {
          resourceGenerator_ = new global::RALREVAN.WB.BuildingResourceGeneratorData();
        }
        ResourceGenerator.MergeFrom(other.ResourceGenerator);
      }
      if (other.uniqueProductionStructureInstanceID_ != null) {
        // A set source value is copied when this side is unset or the source is non-zero: here 5
        // and source 0 keeps 5, here 5 and source 7 gives 7, here null and source 0 gives 0.
        if (uniqueProductionStructureInstanceID_ == null || other.UniqueProductionStructureInstanceID != 0) {
          UniqueProductionStructureInstanceID = other.UniqueProductionStructureInstanceID;
        }
      }
      if (other.uniqueInteractiveDecorationInstanceID_ != null) {
        if (uniqueInteractiveDecorationInstanceID_ == null || other.UniqueInteractiveDecorationInstanceID != 0) {
          UniqueInteractiveDecorationInstanceID = other.UniqueInteractiveDecorationInstanceID;
        }
      }
      if (other.upgradeCost_ != null) {
        if (upgradeCost_ == null) {
          upgradeCost_ = new global::RALREVAN.ResourceCollectionData();
        }
        UpgradeCost.MergeFrom(other.UpgradeCost);
      }
      // Lists append the source's elements after the existing ones, so merging twice duplicates
      // them.
      bubbleResources_.Add(other.bubbleResources_);
      if (other.ArtConfigIndex != 0) {
        ArtConfigIndex = other.ArtConfigIndex;
      }
      selectedDecalVisualIDs_.Add(other.selectedDecalVisualIDs_);
      locationIDsInUse_.Add(other.locationIDsInUse_);
      visualIDs_.Add(other.visualIDs_);
      blockedLocationIds_.Add(other.blockedLocationIds_);
      nextSelectableDecalsVisualIDs_.Add(other.nextSelectableDecalsVisualIDs_);
      if (other.oBSOLETE0_ != null) {
        if (oBSOLETE0_ == null || other.OBSOLETE0 != 0) {
          OBSOLETE0 = other.OBSOLETE0;
        }
      }
      if (other.upgradeReward_ != null) {
        if (upgradeReward_ == null) {
          upgradeReward_ = new global::RALREVAN.ResourceCollectionData();
        }
        UpgradeReward.MergeFrom(other.UpgradeReward);
      }
      if (other.ObsoleteRushedCurrentlevel != false) {
        ObsoleteRushedCurrentlevel = other.ObsoleteRushedCurrentlevel;
      }
      if (other.AlternateCostSpentOnLevel != 0L) {
        AlternateCostSpentOnLevel = other.AlternateCostSpentOnLevel;
      }
      if (other.oBSOLETE1_ != null) {
        if (oBSOLETE1_ == null || other.OBSOLETE1 != 0) {
          OBSOLETE1 = other.OBSOLETE1;
        }
      }
      if (other.OBSOLETE2.Length != 0) {
        OBSOLETE2 = other.OBSOLETE2;
      }
      if (other.OBSOLETE3.Length != 0) {
        OBSOLETE3 = other.OBSOLETE3;
      }
      if (other.OBSOLETE4.Length != 0) {
        OBSOLETE4 = other.OBSOLETE4;
      }
      if (other.OBSOLETE5 != 0L) {
        OBSOLETE5 = other.OBSOLETE5;
      }
      if (other.SubLevelProgress != 0F) {
        SubLevelProgress = other.SubLevelProgress;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads until ReadTag returns 0, which marks the end of the input or of the current nested
      // message's length.
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown tags are skipped and dropped, so fields from a newer schema do not survive a
            // read and write round trip through this class.
            input.SkipLastField();
            break;
          // Each case value is a full tag (field number shifted left three bits plus wire type),
          // matching the one WriteTo emits for that field.
          case 8: {
            State = input.ReadUInt32();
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
          case 32: {
            MomentPhaseComplete = input.ReadInt32();
            break;
          }
          case 40: {
            NumTimesUpgradeResourceCalculated = input.ReadInt32();
            break;
          }
          case 48: {
            Unactivated = input.ReadBool();
            break;
          }
          case 56: {
            MomentUpgradeReady = input.ReadInt32();
            break;
          }
          case 66: {
            // An existing nested message is reused, so the same field appearing twice in the input
            // merges both occurrences.
            if (resourceGenerator_ == null) {
              resourceGenerator_ = new global::RALREVAN.WB.BuildingResourceGeneratorData();
            }
            input.ReadMessage(resourceGenerator_);
            break;
          }
          case 74: {
            int? value = _single_uniqueProductionStructureInstanceID_codec.Read(input);
            // The same rule as MergeFrom(BuildingObjectData): a later 0 does not replace an
            // earlier non-null value.
            if (uniqueProductionStructureInstanceID_ == null || value != 0) {
              UniqueProductionStructureInstanceID = value;
            }
            break;
          }
          case 82: {
            int? value = _single_uniqueInteractiveDecorationInstanceID_codec.Read(input);
            if (uniqueInteractiveDecorationInstanceID_ == null || value != 0) {
              UniqueInteractiveDecorationInstanceID = value;
            }
            break;
          }
          case 90: {
            if (upgradeCost_ == null) {
              upgradeCost_ = new global::RALREVAN.ResourceCollectionData();
            }
            input.ReadMessage(upgradeCost_);
            break;
          }
          case 98: {
            // Repeated occurrences of the tag each append one element, so elements spread across
            // the input all end up in the list.
            bubbleResources_.AddEntriesFrom(input, _repeated_bubbleResources_codec);
            break;
          }
          case 104: {
            ArtConfigIndex = input.ReadInt32();
            break;
          }
          case 114: {
            selectedDecalVisualIDs_.AddEntriesFrom(input, _repeated_selectedDecalVisualIDs_codec);
            break;
          }
          case 122: {
            locationIDsInUse_.AddEntriesFrom(input, _repeated_locationIDsInUse_codec);
            break;
          }
          case 130: {
            visualIDs_.AddEntriesFrom(input, _repeated_visualIDs_codec);
            break;
          }
          case 138: {
            blockedLocationIds_.AddEntriesFrom(input, _repeated_blockedLocationIds_codec);
            break;
          }
          case 146: {
            nextSelectableDecalsVisualIDs_.AddEntriesFrom(input, _repeated_nextSelectableDecalsVisualIDs_codec);
            break;
          }
          case 154: {
            int? value = _single_oBSOLETE0_codec.Read(input);
            if (oBSOLETE0_ == null || value != 0) {
              OBSOLETE0 = value;
            }
            break;
          }
          case 162: {
            if (upgradeReward_ == null) {
              upgradeReward_ = new global::RALREVAN.ResourceCollectionData();
            }
            input.ReadMessage(upgradeReward_);
            break;
          }
          case 168: {
            // Scalars take the last value seen when a tag repeats in the input.
            ObsoleteRushedCurrentlevel = input.ReadBool();
            break;
          }
          case 176: {
            AlternateCostSpentOnLevel = input.ReadInt64();
            break;
          }
          case 186: {
            int? value = _single_oBSOLETE1_codec.Read(input);
            if (oBSOLETE1_ == null || value != 0) {
              OBSOLETE1 = value;
            }
            break;
          }
          case 194: {
            // ReadString never returns null, so the setter's null check does not throw here.
            OBSOLETE2 = input.ReadString();
            break;
          }
          case 202: {
            OBSOLETE3 = input.ReadString();
            break;
          }
          case 210: {
            OBSOLETE4 = input.ReadString();
            break;
          }
          case 216: {
            OBSOLETE5 = input.ReadInt64();
            break;
          }
          case 229: {
            // Reads the four little-endian bytes that follow tag 229.
            SubLevelProgress = input.ReadFloat();
            break;
          }
        }
      }
    }

  }
}
#endregion Designer generated code
