using System;

namespace Assets.Scripts.Data.Items {

  /// <summary>
  /// Represents a particular actor's equipment.
  /// </summary>
	[Serializable]
	public class StashedEquipment {
    /// <summary>
    /// The actor identifier.
    /// </summary>
		public int ActorId;
    /// <summary>
    /// The weapon identifier.
    /// </summary>
		public int WeaponId;
    /// <summary>
    /// The shield identifier.
    /// </summary>
		public int ShieldId;
    /// <summary>
    /// The helmet identifier.
    /// </summary>
		public int HelmetId;
    /// <summary>
    /// The armor identifier.
    /// </summary>
		public int ArmorId;
    /// <summary>
    /// The accessory identifier.
    /// </summary>
		public int AccessoryId;
	}
}
