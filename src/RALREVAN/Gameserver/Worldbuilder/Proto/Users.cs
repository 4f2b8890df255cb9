/*
 * Defines three protobuf message classes for user data: a list of UserInfo entries, a user record
 * with name, xp and two currency counts, and a duplicate-user record that adds two Timestamps.
 * Each class pairs a shared MessageParser with a descriptor picked by index from UsersReflection.
 * WriteTo and CalculateSize produce the wire form, and MergeFrom(CodedInputStream) reads tags
 * until the input ends and skips tags it does not know. Name and Xp use wrapper codecs, so null
 * means absent and stays distinct from "" or 0, while the int currencies treat 0 as absent. The
 * copy constructors, Equals, GetHashCode and MergeFrom(other) apply these same presence rules.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Ralrevan.Gameserver.Worldbuilder.Proto {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class UserInfoList : pb::IMessage<UserInfoList> {
    /// <summary>
    /// Shared parser whose factory builds a fresh empty UserInfoList for every parse; the Parser
    /// property exposes it.
    /// </summary>
    private static readonly pb::MessageParser<UserInfoList> _parser = new pb::MessageParser<UserInfoList>(() => new UserInfoList());
    /// <summary>
    /// Codec for the repeated users field with tag 10, that is field 1 with wire type 2 (1 &lt;&lt;
    /// 3 | 2), so each entry is a length-delimited UserInfo read through UserInfo.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> _repeated_users_codec
        = pb::FieldCodec.ForMessage(10, global::Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo.Parser);
    /// <summary>
    /// The field is readonly and Users has no setter, so callers change the contents in place; only
    /// the copy constructor swaps in a different list.
    /// </summary>
    private readonly pbc::RepeatedField<global::Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> users_ = new pbc::RepeatedField<global::Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo>();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<UserInfoList> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // The index selects this type from UsersReflection's message descriptors; the other two
      // classes use positions 4 and 5 of the same list.
      get { return global::Ralrevan.Gameserver.Worldbuilder.Proto.UsersReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserInfoList() {
      // Runs the partial hook; the copy constructor chains here, so the hook runs before any field
      // is copied.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserInfoList(UserInfoList other) : this() {
      // Replaces the empty list with a clone, so the copy and the source never share one
      // RepeatedField.
      users_ = other.users_.Clone();
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserInfoList Clone() {
      return new UserInfoList(this);
    }

    /// <summary>Field number for the "users" field.</summary>
    public const int UsersFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Ralrevan.Gameserver.Worldbuilder.Proto.UserInfo> Users {
      get { return users_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The `as` cast turns an object of any other type into null, and the typed overload returns
      // false for null.
      return Equals(other as UserInfoList);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UserInfoList other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares count and elements in order, so the same users in a
      // different order are unequal.
      if(!users_.Equals(other.users_)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // XOR onto a seed of 1, so an empty list still hashes to a value that depends on the list's
      // own hash.
      hash ^= users_.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON for logging and debugging, not as the wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes every element as tag 10, a length and the UserInfo bytes; an empty list writes
      // nothing at all.
      users_.WriteTo(output, _repeated_users_codec);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Counts each entry's tag byte, length prefix and body, which must match what WriteTo emits
      // for the same list.
      size += users_.CalculateSize(_repeated_users_codec);
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UserInfoList other) {
      if (other == null) {
        return;
      }
      // Appends rather than replaces: merging a list of 2 into a list of 3 gives 5 entries, with
      // duplicates kept.
      users_.Add(other.users_);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown tags, including field 1 sent with a different wire type, are read past and
            // dropped.
            input.SkipLastField();
            break;
          case 10: {
            // AddEntriesFrom appends, so several tag-10 entries in one stream accumulate in
            // arrival order.
            users_.AddEntriesFrom(input, _repeated_users_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Object with user's info which should be updated
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class UserUpdateInfo : pb::IMessage<UserUpdateInfo> {
    /// <summary>
    /// Shared parser building an empty UserUpdateInfo per parse.
    /// </summary>
    private static readonly pb::MessageParser<UserUpdateInfo> _parser = new pb::MessageParser<UserUpdateInfo>(() => new UserUpdateInfo());
    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    /// <summary>
    /// Wrapper codec: Name travels as a nested string-wrapper message under tag 10, so null (not
    /// sent) and "" (sent but empty) stay distinct.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_name_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private string name_;
    /// <summary>Field number for the "xp" field.</summary>
    public const int XpFieldNumber = 2;
    /// <summary>
    /// Xp travels the same way under tag 18 (field 2, wire type 2); a null Xp is not written.
    /// </summary>
    private static readonly pb::FieldCodec<long?> _single_xp_codec = pb::FieldCodec.ForStructWrapper<long>(18);
    private long? xp_;
    /// <summary>Field number for the "soft_currency" field.</summary>
    public const int SoftCurrencyFieldNumber = 3;
    /// <summary>
    /// Plain int32 with no presence tracking: 0 and absent look the same, so 0 is never written.
    /// </summary>
    private int softCurrency_;
    /// <summary>Field number for the "hard_currency" field.</summary>
    public const int HardCurrencyFieldNumber = 4;
    private int hardCurrency_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<UserUpdateInfo> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ralrevan.Gameserver.Worldbuilder.Proto.UsersReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserUpdateInfo() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserUpdateInfo(UserUpdateInfo other) : this() {
      // The values are copied through the setters; a string cannot be changed and long? is a value
      // type, so the copy shares nothing that can change.
      Name = other.Name;
      Xp = other.Xp;
      softCurrency_ = other.softCurrency_;
      hardCurrency_ = other.hardCurrency_;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UserUpdateInfo Clone() {
      return new UserUpdateInfo(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Name {
      get { return name_; }
      set {
        name_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long? Xp {
      get { return xp_; }
      set {
        xp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int SoftCurrency {
      get { return softCurrency_; }
      set {
        softCurrency_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int HardCurrency {
      get { return hardCurrency_; }
      set {
        hardCurrency_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UserUpdateInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UserUpdateInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String != compares values, and null differs from "".
      if (Name != other.Name) return false;
      // Nullable comparison: null equals only null, so a null Xp and an Xp of 0 are unequal.
      if (Xp != other.Xp) return false;
      if (SoftCurrency != other.SoftCurrency) return false;
      if (HardCurrency != other.HardCurrency) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Each field adds to the XOR only when present or non-zero, the same rule WriteTo uses to
      // decide what it writes.
      if (name_ != null) hash ^= Name.GetHashCode();
      if (xp_ != null) hash ^= Xp.GetHashCode();
      if (SoftCurrency != 0) hash ^= SoftCurrency.GetHashCode();
      if (HardCurrency != 0) hash ^= HardCurrency.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // The null check alone decides: an empty string is still written as tag 10 followed by an
      // empty wrapper message.
      if (name_ != null) {
        _single_name_codec.WriteTagAndValue(output, Name);
      }
      if (xp_ != null) {
        _single_xp_codec.WriteTagAndValue(output, Xp);
      }
      if (SoftCurrency != 0) {
        // 24 is field 3 with wire type 0 (3 << 3), followed by the value as a varint.
        output.WriteRawTag(24);
        output.WriteInt32(SoftCurrency);
      }
      if (HardCurrency != 0) {
        // 32 is field 4, varint, handled the same way as SoftCurrency.
        output.WriteRawTag(32);
        output.WriteInt32(HardCurrency);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (name_ != null) {
        // Includes the tag, the wrapper's length prefix and the wrapped string.
        size += _single_name_codec.CalculateSizeWithTag(Name);
      }
      if (xp_ != null) {
        size += _single_xp_codec.CalculateSizeWithTag(Xp);
      }
      if (SoftCurrency != 0) {
        // One byte for tag 24 plus the varint: for example, 300 takes 2 bytes for a total of 3,
        // and a negative value takes 10 for a total of 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SoftCurrency);
      }
      if (HardCurrency != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(HardCurrency);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UserUpdateInfo other) {
      if (other == null) {
        return;
      }
      if (other.name_ != null) {
        // An empty name only overwrites a null one: merging "" into "Ann" keeps "Ann", but merging
        // "" into null gives "".
        if (name_ == null || other.Name != "") {
          Name = other.Name;
        }
      }
      if (other.xp_ != null) {
        // Same rule for Xp: 0 replaces only a null, so merging 0 into 50 keeps 50, while merging 7
        // into 50 gives 7.
        if (xp_ == null || other.Xp != 0L) {
          Xp = other.Xp;
        }
      }
      // Zero counts as absent here, so MergeFrom(other) can never reset a currency to 0.
      if (other.SoftCurrency != 0) {
        SoftCurrency = other.SoftCurrency;
      }
      if (other.HardCurrency != 0) {
        HardCurrency = other.HardCurrency;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            // Applies the same null-or-non-empty rule as MergeFrom(other), so a later empty name
            // does not erase an earlier one.
            string value = _single_name_codec.Read(input);
            if (name_ == null || value != "") {
              Name = value;
            }
            break;
          }
          case 18: {
            long? value = _single_xp_codec.Read(input);
            // A wrapped 0 only fills a null Xp and leaves any earlier value in place.
            if (xp_ == null || value != 0L) {
              Xp = value;
            }
            break;
          }
          case 24: {
            // Unlike MergeFrom(other), the read value is assigned even when it is 0, and a
            // repeated tag keeps the last value read.
            SoftCurrency = input.ReadInt32();
            break;
          }
          case 32: {
            HardCurrency = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class DuplicateUserData : pb::IMessage<DuplicateUserData> {
    /// <summary>
    /// Shared parser building an empty DuplicateUserData per parse.
    /// </summary>
    private static readonly pb::MessageParser<DuplicateUserData> _parser = new pb::MessageParser<DuplicateUserData>(() => new DuplicateUserData());
    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 1;
    /// <summary>
    /// Same wrapper encoding as UserUpdateInfo.Name: tag 10, with null meaning not sent.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_name_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private string name_;
    /// <summary>Field number for the "xp" field.</summary>
    public const int XpFieldNumber = 2;
    /// <summary>
    /// Same wrapper encoding as UserUpdateInfo.Xp: tag 18.
    /// </summary>
    private static readonly pb::FieldCodec<long?> _single_xp_codec = pb::FieldCodec.ForStructWrapper<long>(18);
    private long? xp_;
    /// <summary>Field number for the "soft_currency" field.</summary>
    public const int SoftCurrencyFieldNumber = 3;
    private int softCurrency_;
    /// <summary>Field number for the "hard_currency" field.</summary>
    public const int HardCurrencyFieldNumber = 4;
    private int hardCurrency_;
    /// <summary>Field number for the "last_played" field.</summary>
    public const int LastPlayedFieldNumber = 5;
    /// <summary>
    /// Timestamp message field, where null means absent; it is written under tag 42.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastPlayed_;
    /// <summary>Field number for the "current_user_last_played" field.</summary>
    public const int CurrentUserLastPlayedFieldNumber = 6;
    /// <summary>
    /// Second Timestamp field, written under tag 50 and with the same null-means-absent rule.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp currentUserLastPlayed_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public static pb::MessageParser<DuplicateUserData> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::Ralrevan.Gameserver.Worldbuilder.Proto.UsersReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DuplicateUserData() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DuplicateUserData(DuplicateUserData other) : this() {
      Name = other.Name;
      Xp = other.Xp;
      softCurrency_ = other.softCurrency_;
      hardCurrency_ = other.hardCurrency_;
      // Clones each Timestamp, so changing one on the copy leaves the source untouched.
      LastPlayed = other.lastPlayed_ != null ? other.LastPlayed.Clone() : null;
      CurrentUserLastPlayed = other.currentUserLastPlayed_ != null ? other.CurrentUserLastPlayed.Clone() : null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DuplicateUserData Clone() {
      return new DuplicateUserData(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Name {
      get { return name_; }
      set {
        name_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long? Xp {
      get { return xp_; }
      set {
        xp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int SoftCurrency {
      get { return softCurrency_; }
      set {
        softCurrency_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int HardCurrency {
      get { return hardCurrency_; }
      set {
        hardCurrency_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastPlayed {
      get { return lastPlayed_; }
      set {
        lastPlayed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp CurrentUserLastPlayed {
      get { return currentUserLastPlayed_; }
      set {
        currentUserLastPlayed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as DuplicateUserData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DuplicateUserData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      if (Xp != other.Xp) return false;
      if (SoftCurrency != other.SoftCurrency) return false;
      if (HardCurrency != other.HardCurrency) return false;
      // object.Equals handles null: two nulls are equal, a single null is unequal, and otherwise
      // the Timestamps compare by value.
      if (!object.Equals(LastPlayed, other.LastPlayed)) return false;
      if (!object.Equals(CurrentUserLastPlayed, other.CurrentUserLastPlayed)) return false;
      return true;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (name_ != null) hash ^= Name.GetHashCode();
      if (xp_ != null) hash ^= Xp.GetHashCode();
      if (SoftCurrency != 0) hash ^= SoftCurrency.GetHashCode();
      if (HardCurrency != 0) hash ^= HardCurrency.GetHashCode();
      // Timestamps join the hash only when set, which matches the null handling in Equals.
      if (lastPlayed_ != null) hash ^= LastPlayed.GetHashCode();
      if (currentUserLastPlayed_ != null) hash ^= CurrentUserLastPlayed.GetHashCode();
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (name_ != null) {
        _single_name_codec.WriteTagAndValue(output, Name);
      }
      if (xp_ != null) {
        _single_xp_codec.WriteTagAndValue(output, Xp);
      }
      if (SoftCurrency != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(SoftCurrency);
      }
      if (HardCurrency != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(HardCurrency);
      }
      if (lastPlayed_ != null) {
        // 42 is field 5 with wire type 2; WriteMessage writes the length and then the Timestamp
        // bytes.
        output.WriteRawTag(42);
        output.WriteMessage(LastPlayed);
      }
      if (currentUserLastPlayed_ != null) {
        // 50 is field 6, length-delimited, written the same way as LastPlayed.
        output.WriteRawTag(50);
        output.WriteMessage(CurrentUserLastPlayed);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (name_ != null) {
        size += _single_name_codec.CalculateSizeWithTag(Name);
      }
      if (xp_ != null) {
        size += _single_xp_codec.CalculateSizeWithTag(Xp);
      }
      if (SoftCurrency != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SoftCurrency);
      }
      if (HardCurrency != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(HardCurrency);
      }
      if (lastPlayed_ != null) {
        // One tag byte plus ComputeMessageSize, which already counts the length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastPlayed);
      }
      if (currentUserLastPlayed_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CurrentUserLastPlayed);
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DuplicateUserData other) {
      if (other == null) {
        return;
      }
      if (other.name_ != null) {
        if (name_ == null || other.Name != "") {
          Name = other.Name;
        }
      }
      if (other.xp_ != null) {
        if (xp_ == null || other.Xp != 0L) {
          Xp = other.Xp;
        }
      }
      if (other.SoftCurrency != 0) {
        SoftCurrency = other.SoftCurrency;
      }
      if (other.HardCurrency != 0) {
        HardCurrency = other.HardCurrency;
      }
      if (other.lastPlayed_ != null) {
        // An empty Timestamp is created first so the merge has a target; Timestamp.MergeFrom then
        // copies only other's non-zero seconds and nanos.
        if (lastPlayed_ == null) {
          lastPlayed_ = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastPlayed.MergeFrom(other.LastPlayed);
      }
      if (other.currentUserLastPlayed_ != null) {
        // Same merge-into-target rule as LastPlayed, applied to the current user's timestamp.
        if (currentUserLastPlayed_ == null) {
          currentUserLastPlayed_ = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        CurrentUserLastPlayed.MergeFrom(other.CurrentUserLastPlayed);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Skips unknown fields without keeping them, so a re-serialized message leaves them
            // out.
            input.SkipLastField();
            break;
          case 10: {
            string value = _single_name_codec.Read(input);
            if (name_ == null || value != "") {
              Name = value;
            }
            break;
          }
          case 18: {
            long? value = _single_xp_codec.Read(input);
            if (xp_ == null || value != 0L) {
              Xp = value;
            }
            break;
          }
          case 24: {
            SoftCurrency = input.ReadInt32();
            break;
          }
          case 32: {
            HardCurrency = input.ReadInt32();
            break;
          }
          case 42: {
            // ReadMessage merges into an existing Timestamp, so a second tag-42 field merges into
            // the first rather than replacing it.
            if (lastPlayed_ == null) {
              lastPlayed_ = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(lastPlayed_);
            break;
          }
          case 50: {
            // Tag 50 follows the same create-then-merge pattern for CurrentUserLastPlayed.
            if (currentUserLastPlayed_ == null) {
              currentUserLastPlayed_ = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(currentUserLastPlayed_);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
