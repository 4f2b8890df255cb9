/*
 * Defines four Protocol Buffers message classes that hold world-builder data.
 * GoodGenerator_WorldBuilderData holds order categories, an unlocked-good count and item buckets,
 * and the three ResourceOrderTracker types hold nested lists of good names. Each class follows the
 * same cycle: the static Parser builds an empty instance and fills it through
 * MergeFrom(CodedInputStream), and CalculateSize and WriteTo emit fields in ascending field
 * number. Clone, Equals and GetHashCode cover every field. ResourceOrderTracker_WorldBuilderData
 * holds ResourceOrderTracker_ListOfGoods lists directly and also inside
 * ResourceOrderTracker_RecentOrders. Instances share no state; only parsers and codecs are static.
 */
using System;
using Google.Protobuf;
using System.Diagnostics;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace RALREVAN.WB
{
    /// <summary>
    /// Holds one good generator's data: ordered category strings, an unlocked-good count, one
    /// optional structure bucket and two bucket lists. Fields at their defaults (zero count, null
    /// bucket, empty lists) write no bytes, so an all-default instance serializes to zero length.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class GoodGenerator_WorldBuilderData : pb::IMessage<GoodGenerator_WorldBuilderData>, IEquatable<GoodGenerator_WorldBuilderData>, pb::IDeepCloneable<GoodGenerator_WorldBuilderData>
    {
        /// <summary>
        /// Public field numbers. Each wire tag below is (field number &lt;&lt; 3) | wire type, so
        /// field 1 with length-delimited type 2 gives 10, field 2 as a varint gives 16, and field 5
        /// gives 42.
        /// </summary>
        public const int OrderCategoriesFieldNumber = 1;
        public const int NumUnlockedGoodsFieldNumber = 2;
        public const int StructureItemBucketFieldNumber = 3;
        public const int KeyGoodItemBucketFieldNumber = 4;
        public const int ValueGoodItemBucketFieldNumber = 5;

        /// <summary>
        /// Parser creates a fresh empty instance through this factory and then fills it by
        /// MergeFrom(CodedInputStream).
        /// </summary>
        private static readonly MessageParser<GoodGenerator_WorldBuilderData> _parser = new MessageParser<GoodGenerator_WorldBuilderData>(() => new GoodGenerator_WorldBuilderData());
        /// <summary>
        /// These are readonly, yet the copy constructor reassigns them, which C# allows inside a
        /// constructor.
        /// </summary>
        private readonly pbc::RepeatedField<string> orderCategories_ = new pbc::RepeatedField<string>();
        private readonly pbc::RepeatedField<string> keyGoodItemBucket_ = new pbc::RepeatedField<string>();
        private readonly pbc::RepeatedField<global::RALREVAN.ItemBucketData> valueGoodItemBucket_ = new pbc::RepeatedField<global::RALREVAN.ItemBucketData>();

        public static pb::MessageParser<GoodGenerator_WorldBuilderData> Parser
        {
            get { return _parser; }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            // Index 2 picks this message's descriptor from the list held by
            // ProductionPipelineManagerReflection.Descriptor; the position must match this
            // message's place among the declared message types.
            get { return global::RALREVAN.WB.ProductionPipelineManagerReflection.Descriptor.MessageTypes[2]; }
        }

        /// <summary>
        /// Explicit interface member, so callers holding an IMessage get the same static
        /// descriptor.
        /// </summary>
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public GoodGenerator_WorldBuilderData()
        {
        }

        /// <summary>
        /// Builds an independent copy. Each repeated field is cloned, so adding to or removing from
        /// the copy's lists leaves the source's lists untouched. The structure bucket is cloned
        /// only when present, so a null stays null.
        /// </summary>
        public GoodGenerator_WorldBuilderData(GoodGenerator_WorldBuilderData other) : this()
        {
            orderCategories_ = other.orderCategories_.Clone();
            numUnlockedGoods_ = other.numUnlockedGoods_;
            StructureItemBucket = other.structureItemBucket_ != null ? other.StructureItemBucket.Clone() : null;
            keyGoodItemBucket_ = other.keyGoodItemBucket_.Clone();
            valueGoodItemBucket_ = other.valueGoodItemBucket_.Clone();
        }

        /// <summary>
        /// Deep copy through the copy constructor, as IDeepCloneable requires.
        /// </summary>
        public GoodGenerator_WorldBuilderData Clone()
        {
            return new GoodGenerator_WorldBuilderData(this);
        }

        public pbc::RepeatedField<string> OrderCategories
        {
            get { return orderCategories_; }
        }
        
        /// <summary>
        /// Tag 10 is field 1, length-delimited; each string is written with its own tag.
        /// </summary>
        private static readonly pb::FieldCodec<string> _repeated_orderCategories_codec
            = pb::FieldCodec.ForString(10);

        /// <summary>
        /// Zero is the default and counts as absent when writing, hashing and merging from another
        /// instance.
        /// </summary>
        private int numUnlockedGoods_;
        public int NumUnlockedGoods
        {
            get { return numUnlockedGoods_; }
            set
            {
                numUnlockedGoods_ = value;
            }
        }

        /// <summary>
        /// Null means the field is absent: WriteTo and CalculateSize skip it, and both MergeFrom
        /// overloads create it on demand.
        /// </summary>
        private ItemBucketData structureItemBucket_;
        public ItemBucketData StructureItemBucket
        {
            get { return structureItemBucket_; }
            set
            {
                structureItemBucket_ = value;
            }
        }

        /// <summary>
        /// Tag 34 is field 4, length-delimited, one tag per string.
        /// </summary>
        private static readonly pb::FieldCodec<string> _repeated_keyGoodItemBucket_codec
            = pb::FieldCodec.ForString(34);

        /// <summary>
        /// Nothing in this class pairs KeyGoodItemBucket with ValueGoodItemBucket by index. Their
        /// counts can differ after parsing or merging, so callers treating them as matched entries
        /// must check both lengths.
        /// </summary>
        public pbc::RepeatedField<string> KeyGoodItemBucket
        {
            get { return keyGoodItemBucket_; }
        }
        
        /// <summary>
        /// Tag 42 is field 5; each element is read by ItemBucketData.Parser as a length-prefixed
        /// embedded message.
        /// </summary>
        private static readonly pb::FieldCodec<global::RALREVAN.ItemBucketData> _repeated_valueGoodItemBucket_codec
            = pb::FieldCodec.ForMessage(42, global::RALREVAN.ItemBucketData.Parser);
        public pbc::RepeatedField<global::RALREVAN.ItemBucketData> ValueGoodItemBucket
        {
            get { return valueGoodItemBucket_; }
        }

        public override bool Equals(object other)
        {
            return Equals(other as GoodGenerator_WorldBuilderData);
        }

        /// <summary>
        /// Compares field by field. Repeated fields must hold equal elements in the same order, so
        /// ["a","b"] and ["b","a"] differ. The structure bucket goes through object.Equals, so two
        /// nulls count as equal while null and an empty bucket do not.
        /// </summary>
        public bool Equals(GoodGenerator_WorldBuilderData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!orderCategories_.Equals(other.orderCategories_)) return false;
            if (NumUnlockedGoods != other.NumUnlockedGoods) return false;
            if (!object.Equals(StructureItemBucket, other.StructureItemBucket)) return false;
            if (!keyGoodItemBucket_.Equals(other.keyGoodItemBucket_)) return false;
            if (!valueGoodItemBucket_.Equals(other.valueGoodItemBucket_)) return false;
            return true;
        }

        /// <summary>
        /// Starts at 1 and XORs in each field's hash, skipping the count when zero and the bucket
        /// when null. Instances that Equals reports as equal therefore yield the same hash, though
        /// distinct values can still collide.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= orderCategories_.GetHashCode();
            if (NumUnlockedGoods != 0) hash ^= NumUnlockedGoods.GetHashCode();
            if (structureItemBucket_ != null) hash ^= StructureItemBucket.GetHashCode();
            hash ^= keyGoodItemBucket_.GetHashCode();
            hash ^= valueGoodItemBucket_.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Renders the message as JSON through JsonFormatter.ToDiagnosticString.
        /// </summary>
        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Writes fields in ascending field number. The bytes written must total exactly what
        /// CalculateSize returns, since that size is used for length prefixes, so a change here
        /// needs the matching change there.
        /// </summary>
        public void WriteTo(pb::CodedOutputStream output)
        {
            orderCategories_.WriteTo(output, _repeated_orderCategories_codec);
            if (NumUnlockedGoods != 0)
            {
                // Tag 16 is field 2 as a varint. A negative count is sign-extended and takes ten
                // bytes.
                output.WriteRawTag(16);
                output.WriteInt32(NumUnlockedGoods);
            }
            if (structureItemBucket_ != null)
            {
                // Tag 26 is field 3, length-delimited; WriteMessage writes the bucket's size
                // before its bytes.
                output.WriteRawTag(26);
                output.WriteMessage(StructureItemBucket);
            }
            keyGoodItemBucket_.WriteTo(output, _repeated_keyGoodItemBucket_codec);
            valueGoodItemBucket_.WriteTo(output, _repeated_valueGoodItemBucket_codec);
        }

        /// <summary>
        /// Mirrors WriteTo branch for branch. Each single-field tag here is below 128 and takes one
        /// byte, hence the 1 +. Example: NumUnlockedGoods = 300 encodes as a two-byte varint,
        /// adding 1 + 2 = 3, so an instance with only that field set has size 3.
        /// </summary>
        public int CalculateSize()
        {
            int size = 0;
            size += orderCategories_.CalculateSize(_repeated_orderCategories_codec);
            if (NumUnlockedGoods != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumUnlockedGoods);
            }
            if (structureItemBucket_ != null)
            {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(StructureItemBucket);
            }
            size += keyGoodItemBucket_.CalculateSize(_repeated_keyGoodItemBucket_codec);
            size += valueGoodItemBucket_.CalculateSize(_repeated_valueGoodItemBucket_codec);
            return size;
        }

        /// <summary>
        /// Merges another instance into this one; a null argument changes nothing. Repeated fields
        /// are appended, keeping duplicates, with other's entries after ours. A nonzero count
        /// overwrites ours, while zero leaves ours. A present bucket is merged field by field into
        /// ours, which is created empty first if absent.
        /// </summary>
        public void MergeFrom(GoodGenerator_WorldBuilderData other)
        {
            if (other == null)
            {
                return;
            }
            orderCategories_.Add(other.orderCategories_);
            if (other.NumUnlockedGoods != 0)
            {
                NumUnlockedGoods = other.NumUnlockedGoods;
            }
            if (other.structureItemBucket_ != null)
            {
                if (structureItemBucket_ == null)
                {
                    // A new bucket is created and filled rather than other's being assigned, so
                    // this instance never holds the same bucket object as other.
                    structureItemBucket_ = new global::RALREVAN.ItemBucketData();
                }
                StructureItemBucket.MergeFrom(other.StructureItemBucket);
            }
            keyGoodItemBucket_.Add(other.keyGoodItemBucket_);
            valueGoodItemBucket_.Add(other.valueGoodItemBucket_);
        }

        /// <summary>
        /// Reads tags until ReadTag returns 0 at end of input. Unknown tags are skipped and not
        /// stored, so writing the message back out omits them. Repeated occurrences of field 2 keep
        /// the last value; repeated occurrences of field 3 merge into one bucket.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        // SkipLastField consumes the unknown field's payload by its wire type, so
                        // the next ReadTag starts at the right byte.
                        input.SkipLastField();
                        break;
                    case 10:
                        orderCategories_.AddEntriesFrom(input, _repeated_orderCategories_codec);
                        break;
                    case 16:
                        // A later occurrence overwrites an earlier one, and a zero read from input
                        // is stored as well.
                        NumUnlockedGoods = input.ReadInt32();
                        break;
                    case 26:
                        if (structureItemBucket_ == null)
                        {
                            structureItemBucket_ = new global::RALREVAN.ItemBucketData();
                        }
                        // ReadMessage reads a length prefix and merges that many bytes into the
                        // existing bucket, so an earlier value is combined rather than replaced.
                        input.ReadMessage(structureItemBucket_);
                        break;
                    case 34:
                        keyGoodItemBucket_.AddEntriesFrom(input, _repeated_keyGoodItemBucket_codec);
                        break;
                    case 42:
                        valueGoodItemBucket_.AddEntriesFrom(input, _repeated_valueGoodItemBucket_codec);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds two lists of ResourceOrderTracker_ListOfGoods in fields 1 and 2, an integer list in
    /// field 3 and a list of ResourceOrderTracker_RecentOrders in field 4. Nothing here keeps the
    /// counts of fields 3 and 4 equal.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class ResourceOrderTracker_WorldBuilderData : pb::IMessage<ResourceOrderTracker_WorldBuilderData>, IEquatable<ResourceOrderTracker_WorldBuilderData>, pb::IDeepCloneable<ResourceOrderTracker_WorldBuilderData>
    {
        public const int RecentOrdersCreationWorldFieldNumber = 1;
        public const int RecentOrdersRemovalWorldFieldNumber = 2;
        public const int RecentOrdersCreationBuildingKeysFieldNumber = 3;
        public const int RecentOrdersCreationBuildingValuesFieldNumber = 4;

        private static readonly pb::MessageParser<ResourceOrderTracker_WorldBuilderData> _parser = new pb::MessageParser<ResourceOrderTracker_WorldBuilderData>(() => new ResourceOrderTracker_WorldBuilderData());
        /// <summary>
        /// Each element is itself a message holding a list of strings, so this field is a list of
        /// lists.
        /// </summary>
        private readonly pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> recentOrdersCreationWorld_ = new pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods>();
        private readonly pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> recentOrdersRemovalWorld_ = new pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods>();
        private readonly pbc::RepeatedField<int> recentOrdersCreationBuildingKeys_ = new pbc::RepeatedField<int>();
        private readonly pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_RecentOrders> recentOrdersCreationBuildingValues_ = new pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_RecentOrders>();

        public static pb::MessageParser<ResourceOrderTracker_WorldBuilderData> Parser
        {
            get { return _parser; }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            // Index 3 in ProductionPipelineManagerReflection's message type list.
            get { return global::RALREVAN.WB.ProductionPipelineManagerReflection.Descriptor.MessageTypes[3]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public ResourceOrderTracker_WorldBuilderData()
        {
        }

        /// <summary>
        /// Clones all four lists so the copy and the source can change independently.
        /// </summary>
        public ResourceOrderTracker_WorldBuilderData(ResourceOrderTracker_WorldBuilderData other) : this()
        {
            recentOrdersCreationWorld_ = other.recentOrdersCreationWorld_.Clone();
            recentOrdersRemovalWorld_ = other.recentOrdersRemovalWorld_.Clone();
            recentOrdersCreationBuildingKeys_ = other.recentOrdersCreationBuildingKeys_.Clone();
            recentOrdersCreationBuildingValues_ = other.recentOrdersCreationBuildingValues_.Clone();
        }

        public ResourceOrderTracker_WorldBuilderData Clone()
        {
            return new ResourceOrderTracker_WorldBuilderData(this);
        }

        public pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> RecentOrdersCreationWorld
        {
            get { return recentOrdersCreationWorld_; }
        }

        public pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> RecentOrdersRemovalWorld
        {
            get { return recentOrdersRemovalWorld_; }
        }

        public pbc::RepeatedField<int> RecentOrdersCreationBuildingKeys
        {
            get { return recentOrdersCreationBuildingKeys_; }
        }

        public pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_RecentOrders> RecentOrdersCreationBuildingValues
        {
            get { return recentOrdersCreationBuildingValues_; }
        }

        private static readonly pb::FieldCodec<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> _repeated_recentOrdersCreationWorld_codec
            = pb::FieldCodec.ForMessage(10, global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods.Parser);
        private static readonly pb::FieldCodec<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> _repeated_recentOrdersRemovalWorld_codec
            = pb::FieldCodec.ForMessage(18, global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods.Parser);
        /// <summary>
        /// Tag 26 is field 3, length-delimited. ForInt32 with this tag writes the integers packed:
        /// one length prefix followed by back-to-back varints. Example: keys [1, 300] write tag 26,
        /// length 3, then one byte for 1 and two for 300, five bytes in all.
        /// </summary>
        private static readonly pb::FieldCodec<int> _repeated_recentOrdersCreationBuildingKeys_codec
            = pb::FieldCodec.ForInt32(26);
        private static readonly pb::FieldCodec<global::RALREVAN.WB.ResourceOrderTracker_RecentOrders> _repeated_recentOrdersCreationBuildingValues_codec
            = pb::FieldCodec.ForMessage(34, global::RALREVAN.WB.ResourceOrderTracker_RecentOrders.Parser);

        public override bool Equals(object other)
        {
            return Equals(other as ResourceOrderTracker_WorldBuilderData);
        }

        /// <summary>
        /// Lists compare element by element in order; nested ListOfGoods and RecentOrders elements
        /// compare through their own Equals.
        /// </summary>
        public bool Equals(ResourceOrderTracker_WorldBuilderData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (!recentOrdersCreationWorld_.Equals(other.recentOrdersCreationWorld_)) return false;
            if (!recentOrdersRemovalWorld_.Equals(other.recentOrdersRemovalWorld_)) return false;
            if (!recentOrdersCreationBuildingKeys_.Equals(other.recentOrdersCreationBuildingKeys_)) return false;
            if (!recentOrdersCreationBuildingValues_.Equals(other.recentOrdersCreationBuildingValues_)) return false;
            return true;
        }

        /// <summary>
        /// Seeds with 1 and XORs in each list's hash, matching Equals, which compares all four
        /// lists.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= recentOrdersCreationWorld_.GetHashCode();
            hash ^= recentOrdersRemovalWorld_.GetHashCode();
            hash ^= recentOrdersCreationBuildingKeys_.GetHashCode();
            hash ^= recentOrdersCreationBuildingValues_.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Writes the four lists in field order; an empty list writes nothing.
        /// </summary>
        public void WriteTo(pb::CodedOutputStream output)
        {
            recentOrdersCreationWorld_.WriteTo(output, _repeated_recentOrdersCreationWorld_codec);
            recentOrdersRemovalWorld_.WriteTo(output, _repeated_recentOrdersRemovalWorld_codec);
            recentOrdersCreationBuildingKeys_.WriteTo(output, _repeated_recentOrdersCreationBuildingKeys_codec);
            recentOrdersCreationBuildingValues_.WriteTo(output, _repeated_recentOrdersCreationBuildingValues_codec);
        }

        public int CalculateSize()
        {
            int size = 0;
            size += recentOrdersCreationWorld_.CalculateSize(_repeated_recentOrdersCreationWorld_codec);
            size += recentOrdersRemovalWorld_.CalculateSize(_repeated_recentOrdersRemovalWorld_codec);
            size += recentOrdersCreationBuildingKeys_.CalculateSize(_repeated_recentOrdersCreationBuildingKeys_codec);
            size += recentOrdersCreationBuildingValues_.CalculateSize(_repeated_recentOrdersCreationBuildingValues_codec);
            return size;
        }

        /// <summary>
        /// Appends each of other's lists onto ours. Keys and values are appended separately, so
        /// after a merge a key's index lines up with a value's only if both instances had equal
        /// counts.
        /// </summary>
        public void MergeFrom(ResourceOrderTracker_WorldBuilderData other)
        {
            if (other == null)
            {
                return;
            }
            recentOrdersCreationWorld_.Add(other.recentOrdersCreationWorld_);
            recentOrdersRemovalWorld_.Add(other.recentOrdersRemovalWorld_);
            recentOrdersCreationBuildingKeys_.Add(other.recentOrdersCreationBuildingKeys_);
            recentOrdersCreationBuildingValues_.Add(other.recentOrdersCreationBuildingValues_);
        }

        /// <summary>
        /// Unknown tags are skipped and not stored, as in GoodGenerator_WorldBuilderData's parser.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        input.SkipLastField();
                        break;
                    case 10:
                        recentOrdersCreationWorld_.AddEntriesFrom(input, _repeated_recentOrdersCreationWorld_codec);
                        break;
                    case 18:
                        recentOrdersRemovalWorld_.AddEntriesFrom(input, _repeated_recentOrdersRemovalWorld_codec);
                        break;
                    case 26:
                    // Tag 26 is the packed form of field 3 and tag 24 its unpacked varint form
                    // (wire type 0). AddEntriesFrom reads either, so input written one integer per
                    // tag still parses.
                    case 24:
                        recentOrdersCreationBuildingKeys_.AddEntriesFrom(input, _repeated_recentOrdersCreationBuildingKeys_codec);
                        break;
                    case 34:
                        recentOrdersCreationBuildingValues_.AddEntriesFrom(input, _repeated_recentOrdersCreationBuildingValues_codec);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Wraps one repeated string field. A repeated field of this type gives a list of string lists,
    /// which proto3 cannot express with bare repeated strings.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class ResourceOrderTracker_ListOfGoods : pb::IMessage<ResourceOrderTracker_ListOfGoods>, IEquatable<ResourceOrderTracker_ListOfGoods>, pb::IDeepCloneable<ResourceOrderTracker_ListOfGoods>
    {
        public const int ListOfGoodsFieldNumber = 1;

        private static readonly pb::MessageParser<ResourceOrderTracker_ListOfGoods> _parser = new pb::MessageParser<ResourceOrderTracker_ListOfGoods>(() => new ResourceOrderTracker_ListOfGoods());
        private readonly pbc::RepeatedField<string> listOfGoods_ = new pbc::RepeatedField<string>();

        public static pb::MessageParser<ResourceOrderTracker_ListOfGoods> Parser
        {
            get { return _parser; }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            // Index 4 in ProductionPipelineManagerReflection's message type list.
            get { return global::RALREVAN.WB.ProductionPipelineManagerReflection.Descriptor.MessageTypes[4]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public ResourceOrderTracker_ListOfGoods()
        {
        }

        /// <summary>
        /// Clones the string list; strings are immutable in .NET, so the copy shares no changeable
        /// state with the source.
        /// </summary>
        public ResourceOrderTracker_ListOfGoods(ResourceOrderTracker_ListOfGoods other) : this()
        {
            listOfGoods_ = other.listOfGoods_.Clone();
        }

        public ResourceOrderTracker_ListOfGoods Clone()
        {
            return new ResourceOrderTracker_ListOfGoods(this);
        }

        public pbc::RepeatedField<string> ListOfGoods
        {
            get { return listOfGoods_; }
        }

        /// <summary>
        /// Tag 10 is field 1, length-delimited, one tag per string.
        /// </summary>
        private static readonly pb::FieldCodec<string> _repeated_listOfGoods_codec
            = pb::FieldCodec.ForString(10);

        public override bool Equals(object other)
        {
            return Equals(other as ResourceOrderTracker_ListOfGoods);
        }

        public bool Equals(ResourceOrderTracker_ListOfGoods other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Equal only when both lists hold the same strings in the same order.
            if (!listOfGoods_.Equals(other.listOfGoods_)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= listOfGoods_.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(pb::CodedOutputStream output)
        {
            listOfGoods_.WriteTo(output, _repeated_listOfGoods_codec);
        }

        public int CalculateSize()
        {
            int size = 0;
            size += listOfGoods_.CalculateSize(_repeated_listOfGoods_codec);
            return size;
        }

        /// <summary>
        /// Appends other's strings after ours without removing duplicates; a null argument leaves
        /// this instance unchanged.
        /// </summary>
        public void MergeFrom(ResourceOrderTracker_ListOfGoods other)
        {
            if (other == null)
            {
                return;
            }
            listOfGoods_.Add(other.listOfGoods_);
        }

        /// <summary>
        /// Each tag 10 adds one string; any other tag is skipped.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        input.SkipLastField();
                        break;
                    case 10:
                        listOfGoods_.AddEntriesFrom(input, _repeated_listOfGoods_codec);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds one repeated field of ResourceOrderTracker_ListOfGoods, adding another level of
    /// nesting: each element of the tracker's field 4 is a list of lists of strings.
    /// </summary>
    [DebuggerNonUserCode]
    public sealed class ResourceOrderTracker_RecentOrders : pb::IMessage<ResourceOrderTracker_RecentOrders>, IEquatable<ResourceOrderTracker_RecentOrders>, pb::IDeepCloneable<ResourceOrderTracker_RecentOrders>
    {
        public const int RecentOrdersFieldNumber = 1;

        private static readonly pb::MessageParser<ResourceOrderTracker_RecentOrders> _parser = new pb::MessageParser<ResourceOrderTracker_RecentOrders>(() => new ResourceOrderTracker_RecentOrders());
        private readonly pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> recentOrders_ = new pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods>();

        public static pb::MessageParser<ResourceOrderTracker_RecentOrders> Parser
        {
            get { return _parser; }
        }

        public static pbr::MessageDescriptor Descriptor
        {
            // Index 5 in ProductionPipelineManagerReflection's message type list.
            get { return global::RALREVAN.WB.ProductionPipelineManagerReflection.Descriptor.MessageTypes[5]; }
        }

        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        public ResourceOrderTracker_RecentOrders()
        {
        }

        public ResourceOrderTracker_RecentOrders(ResourceOrderTracker_RecentOrders other) : this()
        {
            // Clones the list of nested ListOfGoods messages so the copy's list can change without
            // touching the source's.
            recentOrders_ = other.recentOrders_.Clone();
        }

        public ResourceOrderTracker_RecentOrders Clone()
        {
            return new ResourceOrderTracker_RecentOrders(this);
        }


        public pbc::RepeatedField<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> RecentOrders
        {
            get { return recentOrders_; }
        }

        /// <summary>
        /// Tag 10 is field 1; each element is an embedded ListOfGoods written after a length
        /// prefix.
        /// </summary>
        private static readonly pb::FieldCodec<global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods> _repeated_recentOrders_codec
            = pb::FieldCodec.ForMessage(10, global::RALREVAN.WB.ResourceOrderTracker_ListOfGoods.Parser);

        public override bool Equals(object other)
        {
            return Equals(other as ResourceOrderTracker_RecentOrders);
        }

        public bool Equals(ResourceOrderTracker_RecentOrders other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Compares the nested lists in order, each through ListOfGoods.Equals.
            if (!recentOrders_.Equals(other.recentOrders_)) return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 1;
            hash ^= recentOrders_.GetHashCode();
            return hash;
        }

        public override string ToString()
        {
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        public void WriteTo(pb::CodedOutputStream output)
        {
            recentOrders_.WriteTo(output, _repeated_recentOrders_codec);
        }

        public int CalculateSize()
        {
            int size = 0;
            size += recentOrders_.CalculateSize(_repeated_recentOrders_codec);
            return size;
        }

        /// <summary>
        /// Appends other's nested lists after ours; they are not merged into lists already present.
        /// </summary>
        public void MergeFrom(ResourceOrderTracker_RecentOrders other)
        {
            if (other == null)
            {
                return;
            }
            recentOrders_.Add(other.recentOrders_);
        }

        /// <summary>
        /// Each tag 10 reads one length-prefixed ListOfGoods and appends it; other tags are
        /// skipped.
        /// </summary>
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        input.SkipLastField();
                        break;
                    case 10:
                        recentOrders_.AddEntriesFrom(input, _repeated_recentOrders_codec);
                        break;
                }
            }
        }
    }
}
