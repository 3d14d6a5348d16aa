using App.Licensing;

namespace Torsavex.Licensing {
  /// <summary>
  /// Creates machine keys that can be matched with the host system's components. 
  /// </summary>
  public class HardwareId {
    private byte[] salt;
    private HardwareComponents components;

    /// <summary>
    /// Gets or sets the salt.
    /// </summary>
    /// <value>The salt.</value>
    public byte[] Salt {
      get { return salt; }
      set { salt = value; }
    }

    /// <summary>
    /// Gets or sets the required system hardware.
    /// </summary>
    /// <value>The required hardware.</value>
    public HardwareComponents RequiredComponents {
      get { return components; }
      set { components = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HardwareId"/> class.
    /// </summary>
    public HardwareId() {
      // With no arguments only the system name is bound into the key, and the salt stays null.
      RequiredComponents = HardwareComponents.SystemName;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HardwareId"/> class.
    /// </summary>
    /// <param name="components">The required components.</param>
    public HardwareId(HardwareComponents components) {
      RequiredComponents = components;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HardwareId"/> class.
    /// </summary>
    /// <param name="components">The required components.</param>
    /// <param name="salt">Arbitrary data used to salt the key for better security.</param>
    public HardwareId(HardwareComponents components, byte[] salt) {
      RequiredComponents = components;
      Salt = salt;
    }

    /// <summary>
    /// Creates the machine key from the local system components.
    /// </summary>
    /// <param name="tokenSize">Size of the token.</param>
    /// <returns>A unique hardware key.</returns>
    public string ToMachineKey(int tokenSize = 5) {
      // Separators are inserted every tokenSize characters of the encoded id; the default is 5.
      return LicenseKeyCodec.InsertSeparators(GetId(RequiredComponents, Salt), tokenSize);
    }

    /// <summary>
    /// Determines whether the specified serialized hardware key is valid.
    /// </summary>
    /// <param name="key">The serialized key to validate.</param>
    /// <returns>
    /// 	<c>true</c> if the specified key is valid; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="System.ArgumentNullException">
    /// key is a null reference.
    /// </exception>
    /// <exception cref="System.ArgumentException">
    /// key is empty.
    /// </exception>
    public static bool IsValid(string key) {
      if (key == null) {
        throw new System.ArgumentNullException("key");
      }
      if (key.Length == 0) {
        throw new System.ArgumentException("key");
      }
      // Throws InvalidOperationException before any decoding if no system information service is
      // registered.
      ISystemInformation info = GetSystemInformation();
      // The key carries its own component set and salt, so validation needs no HardwareId instance
      // and follows whatever the key declares.
      HardwareComponents requiredComponents =
        (HardwareComponents)LicenseKeyCodec.DecodeChecksum(key);
      byte[] salt = LicenseKeyCodec.FromHexString(key);
      // Hardware data is gathered from the current machine with the key's components and salt, so
      // a key from another machine yields different data.
      byte[] value = LicenseKeyCodec.CollectHardwareData(info, requiredComponents, salt);
      return LicenseKeyCodec.ValidateKey(key, value, salt);
    }

    private string GetId(HardwareComponents required, byte[] salt) {
      ISystemInformation info = GetSystemInformation();
      byte[] value = LicenseKeyCodec.CollectHardwareData(info, required, salt);
      // The component flags and salt are encoded into the key so IsValid can rebuild the same
      // inputs.
      return LicenseKeyCodec.EncodeKey((int)required, value, salt);
    }

    private static ISystemInformation GetSystemInformation() {
      ISystemInformation info = (ISystemInformation)
        LicenseServices.Current.GetService(typeof(ISystemInformation));
      // A missing service is a setup error, reported as an exception rather than an invalid key.
      if (info == null) {
        throw new System.InvalidOperationException();
      }
      return info;
    }
  }
}
