/*
 * Holds the saved state of free parking cars as fourteen integer and boolean fields, and ties that
 * state to protobuf reflection. The fields form paired Home and Foreign values plus six fields
 * named OBSOLETE1 to OBSOLETE6. The static reflection class decodes an embedded file descriptor
 * once and registers the message type, its parser and its property names; Descriptor and ToString
 * both depend on that registration. Each field sits behind a plain property with no checks, and
 * Clone copies every field by value through the copy constructor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Game {

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public static class FreeParkingCarManagerReflection {
  #region Descriptor
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  /// <summary>
  /// The names array has one entry per field in field-number order, 1 to 14; adding, removing or
  /// reordering a property without matching the descriptor would pair names with the wrong fields.
  /// </summary>
  static FreeParkingCarManagerReflection() {
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CiBHYW1lL0ZyZWVQYXJraW5nQ2FyTWFuYWdlci5wcm90bxIER2FtZSK2Awoe",
          "RnJlZVBhcmtpbmdDYXJNYW5hZ2VyX0dhbWVEYXRhEhIKCk9CU09MRVRFXzEY",
          "ASABKAUSEgoKT0JTT0xFVEVfMhgCIAEoBRISCgpPQlNPTEVURV8zGAMgASgF",
          "EhIKCk9CU09MRVRFXzQYBCABKAUSIQoZTW9tZW50VGFwcGVkRmlyc3RGUENf",
          "SG9tZRgFIAEoBRIgChhNb21lbnRUYXBwZWRMYXN0RlBDX0hvbWUYBiABKAUS",
          "FwoPSXNVbmxvY2tlZF9Ib21lGAcgASgIEhIKCk9CU09MRVRFXzUYCCABKAgS",
          "JAocTW9tZW50VGFwcGVkRmlyc3RGUENfRm9yZWlnbhgJIAEoBRIjChtNb21l",
          "bnRUYXBwZWRMYXN0RlBDX0ZvcmVpZ24YCiABKAUSGgoSSXNVbmxvY2tlZF9G",
          "b3JlaWduGAsgASgIEhIKCk9CU09MRVRFXzYYDCABKAgSKQohTnVtVW5sb2Nr",
          "ZWRDYXJzVGFwcGVkSW5DeWNsZV9Ib21lGA0gASgFEiwKJE51bVVubG9ja2Vk",
          "Q2Fyc1RhcHBlZEluQ3ljbGVfRm9yZWlnbhgOIAEoBWIGcHJvdG8z"));
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::Game.FreeParkingCarManager_GameData), global::Game.FreeParkingCarManager_GameData.Parser, new[]{ "OBSOLETE1", "OBSOLETE2", "OBSOLETE3", "OBSOLETE4", "MomentTappedFirstFPCHome", "MomentTappedLastFPCHome", "IsUnlockedHome", "OBSOLETE5", "MomentTappedFirstFPCForeign", "MomentTappedLastFPCForeign", "IsUnlockedForeign", "OBSOLETE6", "NumUnlockedCarsTappedInCycleHome", "NumUnlockedCarsTappedInCycleForeign" }, null, null, null)
        }));
  }
  #endregion
}

#region Messages
public sealed partial class FreeParkingCarManager_GameData : pb::IMessage<FreeParkingCarManager_GameData> {
  /// <summary>
  /// Backing fields start at 0 or false, and every field is a value type, which is why the copy
  /// constructor can copy them by plain assignment.
  /// </summary>
  private int oBSOLETE1_;
  private int oBSOLETE2_;
  private int oBSOLETE3_;
  private int oBSOLETE4_;
  private int momentTappedFirstFPCHome_;
  private int momentTappedLastFPCHome_;
  private bool isUnlockedHome_;
  private bool oBSOLETE5_;
  private int momentTappedFirstFPCForeign_;
  private int momentTappedLastFPCForeign_;
  private bool isUnlockedForeign_;
  private bool oBSOLETE6_;
  private int numUnlockedCarsTappedInCycleHome_;
  private int numUnlockedCarsTappedInCycleForeign_;

  public override string ToString() {
    // Formatting reads fields through the descriptor; first access to it runs the reflection
    // class's static constructor, so no setup call is needed beforehand.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  #region Static variables
  /// <summary>
  /// Parser hands out instances made by this factory, each starting with every field at 0 or false.
  /// </summary>
  private static readonly pb::MessageParser<FreeParkingCarManager_GameData> _parser = new pb::MessageParser<FreeParkingCarManager_GameData>(() => new FreeParkingCarManager_GameData());
  #endregion

  #region Constructors
  public FreeParkingCarManager_GameData() {
  }

  /// <summary>
  /// Copies all fourteen fields, OBSOLETE ones included, so a clone matches its source field for
  /// field; any new field needs a line here too, or clones will silently lose its value.
  /// </summary>
  public FreeParkingCarManager_GameData(FreeParkingCarManager_GameData other) : this() {
    oBSOLETE1_ = other.oBSOLETE1_;
    oBSOLETE2_ = other.oBSOLETE2_;
    oBSOLETE3_ = other.oBSOLETE3_;
    oBSOLETE4_ = other.oBSOLETE4_;
    momentTappedFirstFPCHome_ = other.momentTappedFirstFPCHome_;
    momentTappedLastFPCHome_ = other.momentTappedLastFPCHome_;
    isUnlockedHome_ = other.isUnlockedHome_;
    oBSOLETE5_ = other.oBSOLETE5_;
    momentTappedFirstFPCForeign_ = other.momentTappedFirstFPCForeign_;
    momentTappedLastFPCForeign_ = other.momentTappedLastFPCForeign_;
    isUnlockedForeign_ = other.isUnlockedForeign_;
    oBSOLETE6_ = other.oBSOLETE6_;
    numUnlockedCarsTappedInCycleHome_ = other.numUnlockedCarsTappedInCycleHome_;
    numUnlockedCarsTappedInCycleForeign_ = other.numUnlockedCarsTappedInCycleForeign_;
  }

  public FreeParkingCarManager_GameData Clone() {
    return new FreeParkingCarManager_GameData(this);
  }

  /// <summary>
  /// Field numbers stay fixed even for the OBSOLETE fields, because the number, not the name,
  /// identifies a field in stored data; giving 1 to 4 to other values would misread saved records.
  /// </summary>
  public const int OBSOLETE1FieldNumber = 1;
  public int OBSOLETE1 {
    get { return oBSOLETE1_; }
    set {
      oBSOLETE1_ = value;
    }
  }

  public const int OBSOLETE2FieldNumber = 2;
  public int OBSOLETE2 {
    get { return oBSOLETE2_; }
    set {
      oBSOLETE2_ = value;
    }
  }

  public const int OBSOLETE3FieldNumber = 3;
  public int OBSOLETE3 {
    get { return oBSOLETE3_; }
    set {
      oBSOLETE3_ = value;
    }
  }

  public const int OBSOLETE4FieldNumber = 4;
  public int OBSOLETE4 {
    get { return oBSOLETE4_; }
    set {
      oBSOLETE4_ = value;
    }
  }

  /// <summary>
  /// The setters do no validation, so any int, including a negative one, is stored as given.
  /// </summary>
  public const int MomentTappedFirstFPCHomeFieldNumber = 5;
  public int MomentTappedFirstFPCHome {
    get { return momentTappedFirstFPCHome_; }
    set {
      momentTappedFirstFPCHome_ = value;
    }
  }

  public const int MomentTappedLastFPCHomeFieldNumber = 6;
  public int MomentTappedLastFPCHome {
    get { return momentTappedLastFPCHome_; }
    set {
      momentTappedLastFPCHome_ = value;
    }
  }

  /// <summary>
  /// IsUnlockedHome and IsUnlockedForeign are independent flags, and nothing in this class sets one
  /// from the other.
  /// </summary>
  public const int IsUnlockedHomeFieldNumber = 7;
  public bool IsUnlockedHome {
    get { return isUnlockedHome_; }
    set {
      isUnlockedHome_ = value;
    }
  }

  public const int OBSOLETE5FieldNumber = 8;
  public bool OBSOLETE5 {
    get { return oBSOLETE5_; }
    set {
      oBSOLETE5_ = value;
    }
  }

  public const int MomentTappedFirstFPCForeignFieldNumber = 9;
  public int MomentTappedFirstFPCForeign {
    get { return momentTappedFirstFPCForeign_; }
    set {
      momentTappedFirstFPCForeign_ = value;
    }
  }

  public const int MomentTappedLastFPCForeignFieldNumber = 10;
  public int MomentTappedLastFPCForeign {
    get { return momentTappedLastFPCForeign_; }
    set {
      momentTappedLastFPCForeign_ = value;
    }
  }

  public const int IsUnlockedForeignFieldNumber = 11;
  public bool IsUnlockedForeign {
    get { return isUnlockedForeign_; }
    set {
      isUnlockedForeign_ = value;
    }
  }

  public const int OBSOLETE6FieldNumber = 12;
  public bool OBSOLETE6 {
    get { return oBSOLETE6_; }
    set {
      oBSOLETE6_ = value;
    }
  }

  /// <summary>
  /// Home and Foreign cycle counts are stored separately, with no bounds enforced here.
  /// </summary>
  public const int NumUnlockedCarsTappedInCycleHomeFieldNumber = 13;
  public int NumUnlockedCarsTappedInCycleHome {
    get { return numUnlockedCarsTappedInCycleHome_; }
    set {
      numUnlockedCarsTappedInCycleHome_ = value;
    }
  }

  public const int NumUnlockedCarsTappedInCycleForeignFieldNumber = 14;
  public int NumUnlockedCarsTappedInCycleForeign {
    get { return numUnlockedCarsTappedInCycleForeign_; }
    set {
      numUnlockedCarsTappedInCycleForeign_ = value;
    }
  }

  /// <summary>
  /// The explicit interface member lets generic protobuf code reach the same static Descriptor.
  /// </summary>
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  
  public static pb::MessageParser<FreeParkingCarManager_GameData> Parser { get { return _parser; } }

  public static pbr::MessageDescriptor Descriptor {
    // Index 0 is the only message type that FreeParkingCarManagerReflection registers, so this
    // resolves to this class's own descriptor.
    get { return global::Game.FreeParkingCarManagerReflection.Descriptor.MessageTypes[0]; }
  }

  #endregion
}

#endregion

}

#endregion Designer generated code
