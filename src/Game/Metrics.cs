#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Game {
  /// <summary>
  /// Top-level metrics record for a level. The attribute makes the debugger step over these
  /// members. Scalars hold their last set value, and the lists only ever grow through merging or
  /// parsing.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class LevelMetricsData : pb::IMessage<LevelMetricsData> {
    /// <summary>
    /// Shared parser whose factory makes an empty instance; parsing then merges the wire data into
    /// it, so every field not on the wire keeps its default.
    /// </summary>
    private static readonly pb::MessageParser<LevelMetricsData> _parser = new pb::MessageParser<LevelMetricsData>(() => new LevelMetricsData());
    public static pb::MessageParser<LevelMetricsData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 2 picks this type out of the Metrics file descriptor's message list. It must stay in
      // step with the order of messages in that descriptor, or reflection and the JSON in ToString
      // would describe the wrong schema.
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[2]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public LevelMetricsData() {
    }

    /// <summary>
    /// Copy constructor behind Clone. ByteString is immutable, so the blobs can share their
    /// instances, while every list is cloned so the copy can be changed without touching the
    /// source.
    /// </summary>
    public LevelMetricsData(LevelMetricsData other) : this() {
      currencyMetricsData_ = other.currencyMetricsData_;
      resourcesMetricsData_ = other.resourcesMetricsData_;
      storageMetricsData_ = other.storageMetricsData_;
      timeMetricsData_ = other.timeMetricsData_;
      worldStateMetricsData_ = other.worldStateMetricsData_;
      numHouseOrdersFilled_ = other.numHouseOrdersFilled_;
      numRailroadOrdersFilled_ = other.numRailroadOrdersFilled_;
      // RepeatedField.Clone copies the list itself; for the message lists below it also
      // deep-clones each element, because IMessage<T> is deep-cloneable.
      rentStructuresPlaced_ = other.rentStructuresPlaced_.Clone();
      productionStructuresPlaced_ = other.productionStructuresPlaced_.Clone();
      buildingsFinishedConstruction_ = other.buildingsFinishedConstruction_.Clone();
      landmarksStartedRestoration_ = other.landmarksStartedRestoration_.Clone();
      landmarksFinishedRestoration_ = other.landmarksFinishedRestoration_.Clone();
      keysProductionGoodStatTypeToProductionGoodData_ = other.keysProductionGoodStatTypeToProductionGoodData_.Clone();
      valuesProductionGoodStatTypeToProductionGoodData_ = other.valuesProductionGoodStatTypeToProductionGoodData_.Clone();
      keysProductionGoodStatTypeToProductionStructureData_ = other.keysProductionGoodStatTypeToProductionStructureData_.Clone();
      valuesProductionGoodStatTypeToProductionStructureData_ = other.valuesProductionGoodStatTypeToProductionStructureData_.Clone();
    }

    /// <summary>
    /// Returns an independent copy built by the copy constructor above.
    /// </summary>
    public LevelMetricsData Clone() {
      return new LevelMetricsData(this);
    }

    /// <summary>Field number for the "CurrencyMetricsData" field.</summary>
    public const int CurrencyMetricsDataFieldNumber = 1;
    /// <summary>
    /// Starts as the empty ByteString, never null, so the Length checks in WriteTo, CalculateSize,
    /// GetHashCode and MergeFrom can run without a null test. The other four blobs follow the same
    /// pattern.
    /// </summary>
    private pb::ByteString currencyMetricsData_ = pb::ByteString.Empty;
    public pb::ByteString CurrencyMetricsData {
      get { return currencyMetricsData_; }
      set {
        // Null is rejected with ArgumentNullException; assign ByteString.Empty to clear the field,
        // which also drops it from the output.
        currencyMetricsData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ResourcesMetricsData" field.</summary>
    public const int ResourcesMetricsDataFieldNumber = 2;
    private pb::ByteString resourcesMetricsData_ = pb::ByteString.Empty;
    public pb::ByteString ResourcesMetricsData {
      get { return resourcesMetricsData_; }
      set {
        resourcesMetricsData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "StorageMetricsData" field.</summary>
    public const int StorageMetricsDataFieldNumber = 3;
    private pb::ByteString storageMetricsData_ = pb::ByteString.Empty;
    public pb::ByteString StorageMetricsData {
      get { return storageMetricsData_; }
      set {
        storageMetricsData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "TimeMetricsData" field.</summary>
    public const int TimeMetricsDataFieldNumber = 4;
    private pb::ByteString timeMetricsData_ = pb::ByteString.Empty;
    public pb::ByteString TimeMetricsData {
      get { return timeMetricsData_; }
      set {
        timeMetricsData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "WorldStateMetricsData" field.</summary>
    public const int WorldStateMetricsDataFieldNumber = 5;
    private pb::ByteString worldStateMetricsData_ = pb::ByteString.Empty;
    public pb::ByteString WorldStateMetricsData {
      get { return worldStateMetricsData_; }
      set {
        worldStateMetricsData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "NumHouseOrdersFilled" field.</summary>
    public const int NumHouseOrdersFilledFieldNumber = 6;
    /// <summary>
    /// Plain int with no range check. Zero counts as unset and is not written; a negative value
    /// still round-trips but costs ten bytes as a varint.
    /// </summary>
    private int numHouseOrdersFilled_;
    public int NumHouseOrdersFilled {
      get { return numHouseOrdersFilled_; }
      set {
        numHouseOrdersFilled_ = value;
      }
    }

    /// <summary>Field number for the "NumRailroadOrdersFilled" field.</summary>
    public const int NumRailroadOrdersFilledFieldNumber = 7;
    private int numRailroadOrdersFilled_;
    public int NumRailroadOrdersFilled {
      get { return numRailroadOrdersFilled_; }
      set {
        numRailroadOrdersFilled_ = value;
      }
    }

    /// <summary>Field number for the "RentStructuresPlaced" field.</summary>
    public const int RentStructuresPlacedFieldNumber = 8;
    /// <summary>
    /// Tag 66 is field 8 with wire type 2, so this list is written packed: one tag, one length,
    /// then the varints. For [1, 2, 300] that is tag byte, length 4, then 1 + 1 + 2 payload bytes,
    /// 6 bytes in all. The other int list codecs follow the same pattern with their own field
    /// numbers.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_rentStructuresPlaced_codec
        = pb::FieldCodec.ForInt32(66);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers change the contents in place and can
    /// never swap in another list or null.
    /// </summary>
    private readonly pbc::RepeatedField<int> rentStructuresPlaced_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> RentStructuresPlaced {
      get { return rentStructuresPlaced_; }
    }

    /// <summary>Field number for the "ProductionStructuresPlaced" field.</summary>
    public const int ProductionStructuresPlacedFieldNumber = 9;
    private static readonly pb::FieldCodec<int> _repeated_productionStructuresPlaced_codec
        = pb::FieldCodec.ForInt32(74);
    private readonly pbc::RepeatedField<int> productionStructuresPlaced_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> ProductionStructuresPlaced {
      get { return productionStructuresPlaced_; }
    }

    /// <summary>Field number for the "BuildingsFinishedConstruction" field.</summary>
    public const int BuildingsFinishedConstructionFieldNumber = 10;
    private static readonly pb::FieldCodec<int> _repeated_buildingsFinishedConstruction_codec
        = pb::FieldCodec.ForInt32(82);
    private readonly pbc::RepeatedField<int> buildingsFinishedConstruction_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> BuildingsFinishedConstruction {
      get { return buildingsFinishedConstruction_; }
    }

    /// <summary>Field number for the "LandmarksStartedRestoration" field.</summary>
    public const int LandmarksStartedRestorationFieldNumber = 11;
    private static readonly pb::FieldCodec<int> _repeated_landmarksStartedRestoration_codec
        = pb::FieldCodec.ForInt32(90);
    private readonly pbc::RepeatedField<int> landmarksStartedRestoration_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> LandmarksStartedRestoration {
      get { return landmarksStartedRestoration_; }
    }

    /// <summary>Field number for the "LandmarksFinishedRestoration" field.</summary>
    public const int LandmarksFinishedRestorationFieldNumber = 12;
    private static readonly pb::FieldCodec<int> _repeated_landmarksFinishedRestoration_codec
        = pb::FieldCodec.ForInt32(98);
    private readonly pbc::RepeatedField<int> landmarksFinishedRestoration_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> LandmarksFinishedRestoration {
      get { return landmarksFinishedRestoration_; }
    }

    /// <summary>Field number for the "KeysProductionGoodStatTypeToProductionGoodData" field.</summary>
    public const int KeysProductionGoodStatTypeToProductionGoodDataFieldNumber = 13;
    /// <summary>
    /// Nothing in this class checks that this list has the same count as
    /// ValuesProductionGoodStatTypeToProductionGoodData, and merging appends to both independently.
    /// Any pairing by index depends on the code that fills them.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_keysProductionGoodStatTypeToProductionGoodData_codec
        = pb::FieldCodec.ForInt32(106);
    private readonly pbc::RepeatedField<int> keysProductionGoodStatTypeToProductionGoodData_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> KeysProductionGoodStatTypeToProductionGoodData {
      get { return keysProductionGoodStatTypeToProductionGoodData_; }
    }

    /// <summary>Field number for the "ValuesProductionGoodStatTypeToProductionGoodData" field.</summary>
    public const int ValuesProductionGoodStatTypeToProductionGoodDataFieldNumber = 14;
    /// <summary>
    /// Message elements use tag 114, field 14 with wire type 2. Each element is written with its
    /// own tag and length prefix, because message lists are never packed.
    /// </summary>
    private static readonly pb::FieldCodec<global::Game.ProductionGoodStatTypeToValueData> _repeated_valuesProductionGoodStatTypeToProductionGoodData_codec
        = pb::FieldCodec.ForMessage(114, global::Game.ProductionGoodStatTypeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData> valuesProductionGoodStatTypeToProductionGoodData_ = new pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData>();
    public pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData> ValuesProductionGoodStatTypeToProductionGoodData {
      get { return valuesProductionGoodStatTypeToProductionGoodData_; }
    }

    /// <summary>Field number for the "KeysProductionGoodStatTypeToProductionStructureData" field.</summary>
    public const int KeysProductionGoodStatTypeToProductionStructureDataFieldNumber = 15;
    private static readonly pb::FieldCodec<int> _repeated_keysProductionGoodStatTypeToProductionStructureData_codec
        = pb::FieldCodec.ForInt32(122);
    private readonly pbc::RepeatedField<int> keysProductionGoodStatTypeToProductionStructureData_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> KeysProductionGoodStatTypeToProductionStructureData {
      get { return keysProductionGoodStatTypeToProductionStructureData_; }
    }

    /// <summary>Field number for the "ValuesProductionGoodStatTypeToProductionStructureData" field.</summary>
    public const int ValuesProductionGoodStatTypeToProductionStructureDataFieldNumber = 16;
    /// <summary>
    /// Tag 130 is field 16 with wire type 2. As a varint it needs two bytes (0x82 0x01), the first
    /// tag here wider than one byte; the codec accounts for that in both sizing and writing.
    /// </summary>
    private static readonly pb::FieldCodec<global::Game.ProductionGoodStatTypeToValueData> _repeated_valuesProductionGoodStatTypeToProductionStructureData_codec
        = pb::FieldCodec.ForMessage(130, global::Game.ProductionGoodStatTypeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData> valuesProductionGoodStatTypeToProductionStructureData_ = new pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData>();
    public pbc::RepeatedField<global::Game.ProductionGoodStatTypeToValueData> ValuesProductionGoodStatTypeToProductionStructureData {
      get { return valuesProductionGoodStatTypeToProductionStructureData_; }
    }

    /// <summary>
    /// Any object that is not a LevelMetricsData becomes null through the as cast, and so compares
    /// unequal.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as LevelMetricsData);
    }

    public bool Equals(LevelMetricsData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The ByteString != operator compares content, so two separately read blobs with the same
      // bytes count as equal.
      if (CurrencyMetricsData != other.CurrencyMetricsData) return false;
      if (ResourcesMetricsData != other.ResourcesMetricsData) return false;
      if (StorageMetricsData != other.StorageMetricsData) return false;
      if (TimeMetricsData != other.TimeMetricsData) return false;
      if (WorldStateMetricsData != other.WorldStateMetricsData) return false;
      if (NumHouseOrdersFilled != other.NumHouseOrdersFilled) return false;
      if (NumRailroadOrdersFilled != other.NumRailroadOrdersFilled) return false;
      // RepeatedField equality needs the same count and equal elements in the same order, so [1,
      // 2] and [2, 1] differ. Message elements are compared with their own Equals.
      if(!rentStructuresPlaced_.Equals(other.rentStructuresPlaced_)) return false;
      if(!productionStructuresPlaced_.Equals(other.productionStructuresPlaced_)) return false;
      if(!buildingsFinishedConstruction_.Equals(other.buildingsFinishedConstruction_)) return false;
      if(!landmarksStartedRestoration_.Equals(other.landmarksStartedRestoration_)) return false;
      if(!landmarksFinishedRestoration_.Equals(other.landmarksFinishedRestoration_)) return false;
      if(!keysProductionGoodStatTypeToProductionGoodData_.Equals(other.keysProductionGoodStatTypeToProductionGoodData_)) return false;
      if(!valuesProductionGoodStatTypeToProductionGoodData_.Equals(other.valuesProductionGoodStatTypeToProductionGoodData_)) return false;
      if(!keysProductionGoodStatTypeToProductionStructureData_.Equals(other.keysProductionGoodStatTypeToProductionStructureData_)) return false;
      if(!valuesProductionGoodStatTypeToProductionStructureData_.Equals(other.valuesProductionGoodStatTypeToProductionStructureData_)) return false;
      return true;
    }

    /// <summary>
    /// Starts at 1 and XORs in each field. Scalars join only when they are non-default, which
    /// matches the field set that Equals compares, so equal messages always hash alike. Lists
    /// always join, and an empty list adds a fixed value.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      // An empty blob is skipped, so a message with only default fields hashes to 1 XOR the hashes
      // of its empty lists.
      if (CurrencyMetricsData.Length != 0) hash ^= CurrencyMetricsData.GetHashCode();
      if (ResourcesMetricsData.Length != 0) hash ^= ResourcesMetricsData.GetHashCode();
      if (StorageMetricsData.Length != 0) hash ^= StorageMetricsData.GetHashCode();
      if (TimeMetricsData.Length != 0) hash ^= TimeMetricsData.GetHashCode();
      if (WorldStateMetricsData.Length != 0) hash ^= WorldStateMetricsData.GetHashCode();
      if (NumHouseOrdersFilled != 0) hash ^= NumHouseOrdersFilled.GetHashCode();
      if (NumRailroadOrdersFilled != 0) hash ^= NumRailroadOrdersFilled.GetHashCode();
      hash ^= rentStructuresPlaced_.GetHashCode();
      hash ^= productionStructuresPlaced_.GetHashCode();
      hash ^= buildingsFinishedConstruction_.GetHashCode();
      hash ^= landmarksStartedRestoration_.GetHashCode();
      hash ^= landmarksFinishedRestoration_.GetHashCode();
      hash ^= keysProductionGoodStatTypeToProductionGoodData_.GetHashCode();
      hash ^= valuesProductionGoodStatTypeToProductionGoodData_.GetHashCode();
      hash ^= keysProductionGoodStatTypeToProductionStructureData_.GetHashCode();
      hash ^= valuesProductionGoodStatTypeToProductionStructureData_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order and leaves out every default: empty blobs,
    /// zero counters and empty lists. A fresh instance writes zero bytes. The bytes written must
    /// match what CalculateSize returns, since the library sizes buffers and nested lengths from
    /// it.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (CurrencyMetricsData.Length != 0) {
        // Tag 10 is field 1 with wire type 2, a length-delimited value, so WriteBytes follows it
        // with a length varint and the raw bytes.
        output.WriteRawTag(10);
        output.WriteBytes(CurrencyMetricsData);
      }
      if (ResourcesMetricsData.Length != 0) {
        output.WriteRawTag(18);
        output.WriteBytes(ResourcesMetricsData);
      }
      if (StorageMetricsData.Length != 0) {
        output.WriteRawTag(26);
        output.WriteBytes(StorageMetricsData);
      }
      if (TimeMetricsData.Length != 0) {
        output.WriteRawTag(34);
        output.WriteBytes(TimeMetricsData);
      }
      if (WorldStateMetricsData.Length != 0) {
        output.WriteRawTag(42);
        output.WriteBytes(WorldStateMetricsData);
      }
      // Tag 48 is field 6 with wire type 0, a plain varint. A counter of 300 writes the tag byte
      // plus two varint bytes (0xAC 0x02).
      if (NumHouseOrdersFilled != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(NumHouseOrdersFilled);
      }
      if (NumRailroadOrdersFilled != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(NumRailroadOrdersFilled);
      }
      // An empty list writes nothing; a non-empty one writes one packed run under the codec's tag.
      rentStructuresPlaced_.WriteTo(output, _repeated_rentStructuresPlaced_codec);
      productionStructuresPlaced_.WriteTo(output, _repeated_productionStructuresPlaced_codec);
      buildingsFinishedConstruction_.WriteTo(output, _repeated_buildingsFinishedConstruction_codec);
      landmarksStartedRestoration_.WriteTo(output, _repeated_landmarksStartedRestoration_codec);
      landmarksFinishedRestoration_.WriteTo(output, _repeated_landmarksFinishedRestoration_codec);
      keysProductionGoodStatTypeToProductionGoodData_.WriteTo(output, _repeated_keysProductionGoodStatTypeToProductionGoodData_codec);
      // Writes each message with tag 114, a length prefix and that element's own serialized
      // fields.
      valuesProductionGoodStatTypeToProductionGoodData_.WriteTo(output, _repeated_valuesProductionGoodStatTypeToProductionGoodData_codec);
      keysProductionGoodStatTypeToProductionStructureData_.WriteTo(output, _repeated_keysProductionGoodStatTypeToProductionStructureData_codec);
      valuesProductionGoodStatTypeToProductionStructureData_.WriteTo(output, _repeated_valuesProductionGoodStatTypeToProductionStructureData_codec);
    }

    /// <summary>
    /// Mirrors WriteTo field for field. Every singular tag here fits in one byte, which is the 1 +
    /// in each branch.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (CurrencyMetricsData.Length != 0) {
        // Length prefix plus payload: a 5-byte blob costs 1 tag + 1 length + 5 = 7 bytes.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(CurrencyMetricsData);
      }
      if (ResourcesMetricsData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ResourcesMetricsData);
      }
      if (StorageMetricsData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(StorageMetricsData);
      }
      if (TimeMetricsData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(TimeMetricsData);
      }
      if (WorldStateMetricsData.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(WorldStateMetricsData);
      }
      if (NumHouseOrdersFilled != 0) {
        // ComputeInt32Size returns 10 for a negative value, because int32 negatives are
        // sign-extended to 64 bits on the wire.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumHouseOrdersFilled);
      }
      if (NumRailroadOrdersFilled != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumRailroadOrdersFilled);
      }
      // Each list sizes itself from its codec: tag, length and packed payload for int lists, and
      // tag plus length plus body per element for message lists.
      size += rentStructuresPlaced_.CalculateSize(_repeated_rentStructuresPlaced_codec);
      size += productionStructuresPlaced_.CalculateSize(_repeated_productionStructuresPlaced_codec);
      size += buildingsFinishedConstruction_.CalculateSize(_repeated_buildingsFinishedConstruction_codec);
      size += landmarksStartedRestoration_.CalculateSize(_repeated_landmarksStartedRestoration_codec);
      size += landmarksFinishedRestoration_.CalculateSize(_repeated_landmarksFinishedRestoration_codec);
      size += keysProductionGoodStatTypeToProductionGoodData_.CalculateSize(_repeated_keysProductionGoodStatTypeToProductionGoodData_codec);
      size += valuesProductionGoodStatTypeToProductionGoodData_.CalculateSize(_repeated_valuesProductionGoodStatTypeToProductionGoodData_codec);
      size += keysProductionGoodStatTypeToProductionStructureData_.CalculateSize(_repeated_keysProductionGoodStatTypeToProductionStructureData_codec);
      size += valuesProductionGoodStatTypeToProductionStructureData_.CalculateSize(_repeated_valuesProductionGoodStatTypeToProductionStructureData_codec);
      return size;
    }

    /// <summary>
    /// Scalars and blobs from other overwrite this instance only when they are non-default, so
    /// merging can never reset a field to zero or empty. With NumHouseOrdersFilled at 5, merging 0
    /// leaves 5 and merging 3 gives 3. A null argument does nothing.
    /// </summary>
    public void MergeFrom(LevelMetricsData other) {
      if (other == null) {
        return;
      }
      // Shares the other message's ByteString instance, which is sound because ByteString is
      // immutable.
      if (other.CurrencyMetricsData.Length != 0) {
        CurrencyMetricsData = other.CurrencyMetricsData;
      }
      if (other.ResourcesMetricsData.Length != 0) {
        ResourcesMetricsData = other.ResourcesMetricsData;
      }
      if (other.StorageMetricsData.Length != 0) {
        StorageMetricsData = other.StorageMetricsData;
      }
      if (other.TimeMetricsData.Length != 0) {
        TimeMetricsData = other.TimeMetricsData;
      }
      if (other.WorldStateMetricsData.Length != 0) {
        WorldStateMetricsData = other.WorldStateMetricsData;
      }
      if (other.NumHouseOrdersFilled != 0) {
        NumHouseOrdersFilled = other.NumHouseOrdersFilled;
      }
      if (other.NumRailroadOrdersFilled != 0) {
        NumRailroadOrdersFilled = other.NumRailroadOrdersFilled;
      }
      // Lists are appended, never replaced or deduplicated: [1, 2] merged with [3, 1] gives [1, 2,
      // 3, 1]. Keys and values lists grow by their own counts.
      rentStructuresPlaced_.Add(other.rentStructuresPlaced_);
      productionStructuresPlaced_.Add(other.productionStructuresPlaced_);
      buildingsFinishedConstruction_.Add(other.buildingsFinishedConstruction_);
      landmarksStartedRestoration_.Add(other.landmarksStartedRestoration_);
      landmarksFinishedRestoration_.Add(other.landmarksFinishedRestoration_);
      keysProductionGoodStatTypeToProductionGoodData_.Add(other.keysProductionGoodStatTypeToProductionGoodData_);
      valuesProductionGoodStatTypeToProductionGoodData_.Add(other.valuesProductionGoodStatTypeToProductionGoodData_);
      keysProductionGoodStatTypeToProductionStructureData_.Add(other.keysProductionGoodStatTypeToProductionStructureData_);
      valuesProductionGoodStatTypeToProductionStructureData_.Add(other.valuesProductionGoodStatTypeToProductionStructureData_);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input or the current length limit. Each
    /// tag is the field number shifted left by 3, OR the wire type. Existing contents stay, so this
    /// is a merge on top of what the instance holds.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // A tag of 0 is never a valid field, so it serves as the end marker.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Unknown field numbers, and known numbers with an unexpected wire type, are skipped.
          // Tag 50 (field 6 with wire type 2) lands here and leaves NumHouseOrdersFilled
          // unchanged.
          default:
            input.SkipLastField();
            break;
          // For singular fields a later occurrence overwrites an earlier one, so if tag 10 appears
          // twice the second blob wins.
          case 10: {
            CurrencyMetricsData = input.ReadBytes();
            break;
          }
          case 18: {
            ResourcesMetricsData = input.ReadBytes();
            break;
          }
          case 26: {
            StorageMetricsData = input.ReadBytes();
            break;
          }
          case 34: {
            TimeMetricsData = input.ReadBytes();
            break;
          }
          case 42: {
            WorldStateMetricsData = input.ReadBytes();
            break;
          }
          case 48: {
            NumHouseOrdersFilled = input.ReadInt32();
            break;
          }
          case 56: {
            NumRailroadOrdersFilled = input.ReadInt32();
            break;
          }
          // 66 is field 8 as a packed run (wire type 2) and 64 is field 8 as a single varint (wire
          // type 0). AddEntriesFrom accepts either form, so lists written packed or one value at a
          // time both parse, and repeated runs append.
          case 66:
          case 64: {
            rentStructuresPlaced_.AddEntriesFrom(input, _repeated_rentStructuresPlaced_codec);
            break;
          }
          case 74:
          case 72: {
            productionStructuresPlaced_.AddEntriesFrom(input, _repeated_productionStructuresPlaced_codec);
            break;
          }
          case 82:
          case 80: {
            buildingsFinishedConstruction_.AddEntriesFrom(input, _repeated_buildingsFinishedConstruction_codec);
            break;
          }
          case 90:
          case 88: {
            landmarksStartedRestoration_.AddEntriesFrom(input, _repeated_landmarksStartedRestoration_codec);
            break;
          }
          case 98:
          case 96: {
            landmarksFinishedRestoration_.AddEntriesFrom(input, _repeated_landmarksFinishedRestoration_codec);
            break;
          }
          case 106:
          case 104: {
            keysProductionGoodStatTypeToProductionGoodData_.AddEntriesFrom(input, _repeated_keysProductionGoodStatTypeToProductionGoodData_codec);
            break;
          }
          // Only the length-delimited tag 114 is listed, because message elements are never
          // packed; any other wire type for field 14 falls to default.
          case 114: {
            valuesProductionGoodStatTypeToProductionGoodData_.AddEntriesFrom(input, _repeated_valuesProductionGoodStatTypeToProductionGoodData_codec);
            break;
          }
          case 122:
          case 120: {
            keysProductionGoodStatTypeToProductionStructureData_.AddEntriesFrom(input, _repeated_keysProductionGoodStatTypeToProductionStructureData_codec);
            break;
          }
          // ReadTag returns the whole decoded varint, so the two-byte tag for field 16 compares as
          // the number 130.
          case 130: {
            valuesProductionGoodStatTypeToProductionStructureData_.AddEntriesFrom(input, _repeated_valuesProductionGoodStatTypeToProductionStructureData_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Nested record held in the two value lists of LevelMetricsData: an int list beside a list of
  /// ResourceCodeToValueData messages. It has no singular fields, so every field is a list.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class ProductionGoodStatTypeToValueData : pb::IMessage<ProductionGoodStatTypeToValueData> {
    private static readonly pb::MessageParser<ProductionGoodStatTypeToValueData> _parser = new pb::MessageParser<ProductionGoodStatTypeToValueData>(() => new ProductionGoodStatTypeToValueData());
    public static pb::MessageParser<ProductionGoodStatTypeToValueData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Index 3 in the same file descriptor's message list, the entry right after
      // LevelMetricsData.
      get { return global::Game.MetricsReflection.Descriptor.MessageTypes[3]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ProductionGoodStatTypeToValueData() {
    }

    /// <summary>
    /// Gives the copy its own lists; the message list's elements are deep-cloned as well.
    /// </summary>
    public ProductionGoodStatTypeToValueData(ProductionGoodStatTypeToValueData other) : this() {
      keysProductionGoodCountingTypeToEntryData_ = other.keysProductionGoodCountingTypeToEntryData_.Clone();
      valuesProductionGoodCountingTypeToEntryData_ = other.valuesProductionGoodCountingTypeToEntryData_.Clone();
    }

    public ProductionGoodStatTypeToValueData Clone() {
      return new ProductionGoodStatTypeToValueData(this);
    }

    /// <summary>Field number for the "KeysProductionGoodCountingTypeToEntryData" field.</summary>
    public const int KeysProductionGoodCountingTypeToEntryDataFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2, so these ints are written packed under a single tag.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_keysProductionGoodCountingTypeToEntryData_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> keysProductionGoodCountingTypeToEntryData_ = new pbc::RepeatedField<int>();
    public pbc::RepeatedField<int> KeysProductionGoodCountingTypeToEntryData {
      get { return keysProductionGoodCountingTypeToEntryData_; }
    }

    /// <summary>Field number for the "ValuesProductionGoodCountingTypeToEntryData" field.</summary>
    public const int ValuesProductionGoodCountingTypeToEntryDataFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2; each ResourceCodeToValueData element carries its own tag
    /// and length prefix.
    /// </summary>
    private static readonly pb::FieldCodec<global::Game.ResourceCodeToValueData> _repeated_valuesProductionGoodCountingTypeToEntryData_codec
        = pb::FieldCodec.ForMessage(18, global::Game.ResourceCodeToValueData.Parser);
    private readonly pbc::RepeatedField<global::Game.ResourceCodeToValueData> valuesProductionGoodCountingTypeToEntryData_ = new pbc::RepeatedField<global::Game.ResourceCodeToValueData>();
    public pbc::RepeatedField<global::Game.ResourceCodeToValueData> ValuesProductionGoodCountingTypeToEntryData {
      get { return valuesProductionGoodCountingTypeToEntryData_; }
    }

    public override bool Equals(object other) {
      return Equals(other as ProductionGoodStatTypeToValueData);
    }

    /// <summary>
    /// Equal only when both lists match in count, order and element content.
    /// </summary>
    public bool Equals(ProductionGoodStatTypeToValueData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!keysProductionGoodCountingTypeToEntryData_.Equals(other.keysProductionGoodCountingTypeToEntryData_)) return false;
      if(!valuesProductionGoodCountingTypeToEntryData_.Equals(other.valuesProductionGoodCountingTypeToEntryData_)) return false;
      return true;
    }

    /// <summary>
    /// Both lists always contribute, even when empty, which keeps equal instances hashing alike.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= keysProductionGoodCountingTypeToEntryData_.GetHashCode();
      hash ^= valuesProductionGoodCountingTypeToEntryData_.GetHashCode();
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Keys first, then values, in field-number order; with both lists empty the message writes
    /// zero bytes, so a parent list element of this type is just a tag and a zero length.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      keysProductionGoodCountingTypeToEntryData_.WriteTo(output, _repeated_keysProductionGoodCountingTypeToEntryData_codec);
      valuesProductionGoodCountingTypeToEntryData_.WriteTo(output, _repeated_valuesProductionGoodCountingTypeToEntryData_codec);
    }

    public int CalculateSize() {
      int size = 0;
      size += keysProductionGoodCountingTypeToEntryData_.CalculateSize(_repeated_keysProductionGoodCountingTypeToEntryData_codec);
      size += valuesProductionGoodCountingTypeToEntryData_.CalculateSize(_repeated_valuesProductionGoodCountingTypeToEntryData_codec);
      return size;
    }

    /// <summary>
    /// Appends both of other's lists to this instance; a null argument does nothing.
    /// </summary>
    public void MergeFrom(ProductionGoodStatTypeToValueData other) {
      if (other == null) {
        return;
      }
      // The two lists are appended separately, so their counts grow only by what other held in
      // each.
      keysProductionGoodCountingTypeToEntryData_.Add(other.keysProductionGoodCountingTypeToEntryData_);
      valuesProductionGoodCountingTypeToEntryData_.Add(other.valuesProductionGoodCountingTypeToEntryData_);
    }

    /// <summary>
    /// Same tag loop as the parent class: stop at tag 0, skip anything unrecognized, and append to
    /// the lists.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          // 10 is field 1 as a packed run and 8 is field 1 as a single varint; both append to the
          // keys list.
          case 10:
          case 8: {
            keysProductionGoodCountingTypeToEntryData_.AddEntriesFrom(input, _repeated_keysProductionGoodCountingTypeToEntryData_codec);
            break;
          }
          // Each tag-18 entry is one length-delimited ResourceCodeToValueData, parsed and appended
          // in the order it appears.
          case 18: {
            valuesProductionGoodCountingTypeToEntryData_.AddEntriesFrom(input, _repeated_valuesProductionGoodCountingTypeToEntryData_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code
