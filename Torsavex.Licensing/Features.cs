using System;
using System.Collections.Generic;

namespace Torsavex.Licensing {
  /// <summary>
  /// Instances represent features associated with a license.
  /// </summary>
  public class Feature : IObservableObject {
    #region Private Data

    private string id;
    private string name;
    private string description;
    private DateTime? expireDate;
    private byte[] data;
    private byte[] key;
    /// <summary>
    /// Created at declaration; the copy constructor does not chain to this() yet still gets an
    /// empty list, and listeners are never copied.
    /// </summary>
    private List<IObjectListener> listeners = new List<IObjectListener>();
    #endregion

    #region Protected Constructors

    /// <summary>
    /// Leaves name null, unlike the public constructors; subclasses that use it must set name
    /// themselves.
    /// </summary>
    protected Feature() { }

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Feature"/> class.
    /// </summary>
    /// <param name="name"> The feature name. </param>
    /// <exception cref="ArgumentNullException"> if name is <b>null</b>. </exception>
    public Feature(string name) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      this.name = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Feature"/> class.
    /// </summary>
    /// <param name="name"> The feature name. </param>
    /// <param name="data"> The feature data. </param>
    /// <exception cref="ArgumentNullException"> if data or name is <b>null</b>. </exception>
    public Feature(string name, byte[] data) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      if (data == null) {
        throw new ArgumentNullException("data");
      }
      this.name = name;
      this.data = data;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Feature"/> class.
    /// </summary>
    /// <param name="other">An instance that is used to initialize the new instance.</param>
    public Feature(Feature other) {
      if (other == null) {
        throw new ArgumentNullException("other");
      }
      this.id = other.id;
      this.name = other.name;
      this.description = other.description;
      this.expireDate = other.expireDate;
      if (other.data != null) {
        // Byte arrays are cloned so the copy and the source never share buffers.
        this.data = (byte[]) other.data.Clone();
      }
      if (other.key != null) {
        this.key = (byte[]) other.key.Clone();
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the object listeners.
    /// </summary>
    /// <value>
    /// The object listeners.
    /// </value>
    public virtual IEnumerable<IObjectListener> Listeners {
      get { return listeners; }
    }

    /// <summary>
    /// Gets the feature id.
    /// </summary>
    public virtual string Id {
      get {
        // Every read notifies listeners with the feature name and the property name, e.g. ("Pro",
        // "Id"); setters never notify.
        Notify(name, "Id");
        return id;
      }
      set { id = value; }
    }

    /// <summary>
    /// Gets the feature name.
    /// </summary>
    public virtual string Name {
      get {
        // Notify reads the field, not the property, so this getter does not recurse.
        Notify(name, "Name");
        return name;
      }
      set { name = value; }
    }

    /// <summary>
    /// Gets the feature description.
    /// </summary>
    public virtual string Description {
      get {
        Notify(name, "Description");
        return description;
      }
      set { description = value; }
    }

    /// <summary>
    /// Gets the feature expire date.
    /// </summary>
    public virtual DateTime? ExpireDate {
      get {
        Notify(name, "ExpireDate");
        return expireDate;
      }
      set { expireDate = value; }
    }

    /// <summary>
    /// Gets the feature data.
    /// </summary>
    public virtual byte[] Data {
      get {
        Notify(name, "Data");
        return data;
      }
      // The setter accepts null, unlike the constructor that takes data.
      set { data = value; }
    }

    /// <summary>
    /// Gets the feature data integrity key.
    /// </summary>
    public virtual byte[] Key {
      get {
        Notify(name, "Key");
        return key;
      }
      set { key = value; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Adds a <see cref="IObjectListener"/> to the instance.
    /// </summary>
    /// <param name="listener"> The listener. </param>
    /// <exception cref="ArgumentNullException"> if listener is <b>null</b>.</exception>
    public virtual void Attach(IObjectListener listener) {
      if (listener == null) {
        throw new ArgumentNullException("listener");
      }
      // The same listener can be added twice and is then notified twice per read.
      listeners.Add(listener);
    }

    /// <summary>
    /// Removes a <see cref="IObjectListener"/> from the instance.
    /// </summary>
    /// <param name="listener"> The listener. </param>
    /// <exception cref="ArgumentNullException"> if listener is <b>null</b>.</exception>
    public virtual void Detach(IObjectListener listener) {
      if (listener == null) {
        throw new ArgumentNullException("listener");
      }
      // Removes only the first occurrence of a listener added more than once.
      listeners.Remove(listener);
    }

    /// <summary>
    /// Updates listeners whenever a property with read access is invoked.
    /// </summary>
    public virtual void Notify(params object[] args) {
      // A listener that calls Attach or Detach during Update modifies the list mid-enumeration and
      // makes List throw.
      foreach (IObjectListener listener in listeners) {
        listener.Update(this, args);
      }
    }
    #endregion
  }

  /// <summary>
  /// Instances represent a field variable associated with a license.
  /// </summary>
  public class Field : IObservableObject {
    #region Private Data

    private string id;
    private string name;
    private string value;
    private List<IObjectListener> listeners = new List<IObjectListener>();
    #endregion

    #region Protected Constructors

    protected Field() { }

    #endregion

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name"> The name. </param>
    /// <param name="value"> The value. </param>
    /// <exception cref="ArgumentNullException"> if name or value is <b>null</b>.</exception>
    public Field(string name, string value) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      this.name = name;
      // Value can still be null through the name-only constructor or the setter.
      this.value = value;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="name"> The name. </param>
    /// <exception cref="ArgumentNullException"> if name is <b>null</b>.</exception>
    public Field(string name) : this() {
      if (name == null) {
        throw new ArgumentNullException("name");
      }
      this.name = name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Field"/> class.
    /// </summary>
    /// <param name="other">An instance that is used to initialize the new instance.</param>
    public Field(Field other) {
      if (other == null) {
        throw new ArgumentNullException("other");
      }
      this.id = other.id;
      this.name = other.name;
      // Strings are immutable, so sharing the references gives a fully independent copy.
      this.value = other.value;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the object listeners.
    /// </summary>
    /// <value>
    /// The object listeners.
    /// </value>
    public virtual IEnumerable<IObjectListener> Listeners {
      get { return listeners; }
    }

    /// <summary>
    /// Gets the field id.
    /// </summary>
    public virtual string Id {
      get {
        // Like Feature, each read sends the field name and property name to every listener.
        Notify(name, "Id");
        return id;
      }
      set { id = value; }
    }

    /// <summary>
    /// Gets the field name.
    /// </summary>
    public virtual string Name {
      get {
        Notify(name, "Name");
        return name;
      }
      set { name = value; }
    }

    /// <summary>
    /// Gets the field value.
    /// </summary>
    public virtual string Value {
      get {
        Notify(name, "Value");
        return value;
      }
      // this.value is needed because the setter's implicit parameter hides the field.
      set { this.value = value; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Adds a <see cref="IObjectListener"/> to the instance.
    /// </summary>
    /// <param name="listener"> The listener. </param>
    /// <exception cref="ArgumentNullException"> if listener is <b>null</b>.</exception>
    public virtual void Attach(IObjectListener listener) {
      if (listener == null) {
        throw new ArgumentNullException("listener");
      }
      listeners.Add(listener);
    }

    /// <summary>
    /// Removes a <see cref="IObjectListener"/> from the instance.
    /// </summary>
    /// <param name="listener"> The listener. </param>
    /// <exception cref="ArgumentNullException"> if listener is <b>null</b>.</exception>
    public virtual void Detach(IObjectListener listener) {
      if (listener == null) {
        throw new ArgumentNullException("listener");
      }
      listeners.Remove(listener);
    }

    /// <summary>
    /// Updates listeners whenever a property with read access is invoked.
    /// </summary>
    public virtual void Notify(params object[] args) {
      foreach (IObjectListener listener in listeners) {
        listener.Update(this, args);
      }
    }
    #endregion
  }
}
