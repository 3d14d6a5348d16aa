/*
 * Holds restrictions keyed by Name and stamps each one added or replaced with the license passed
 * to the constructor. The base KeyedCollection rejects duplicate names.
 */
using System.Collections.ObjectModel;
using Torsavex.Licensing;

namespace App.Licensing {
internal
sealed
class RestrictionCollection : KeyedCollection<string, Restriction>
{
    private
    ILicense
    license;
    public ILicense License { get { return license; } }
    public
    RestrictionCollection
    (ILicense
    license)
    {
        this.license = license;
    }
    public
    Restriction
    FindRestriction(string
    name)
    {
        // The base lookup dictionary is created on the first add, so an empty collection has none.
        // Returning null here, and for a missing name, avoids the KeyNotFoundException the indexer
        // would throw.
        if (Dictionary == null)
            return null;
        Restriction
        restriction;
        if (Dictionary.TryGetValue(name, out restriction))
            return restriction;
        return null;
    }
    protected
    override
    string
    GetKeyForItem(Restriction
    item)
    {
        return item.Name;
    }
    protected
    override
    void
    InsertItem(int
    index, Restriction
    item)
    {
        if (item != null)
            item.License = License;
        base.InsertItem(index, item);
    }
    protected
    override
    void
    SetItem(int
    index, Restriction
    item)
    {
        if (item != null)
            item.License = License;
        base.SetItem(index, item);
    }
}
}
