/*
 * Binds a property fetcher and a root folder, so callers supply only a traversal path and what to
 * collect, and wraps the returned object contents in a DynamicPropertyCollection.
 */
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class Traverser
  {
    private readonly PropertyFetcher _propertyFetcher;
    private readonly ManagedObjectReference _folder;

    public ManagedObjectReference Folder
    {
      get {
        return _folder;
      }
    }

    /// <summary>
    /// Shorthand for a one-type pattern, and with no properties the pattern requests every property
    /// of typeName.
    /// </summary>
    public DynamicPropertyCollection Traverse(TraversalPath traversalPath, string typeName, params string[] properties) {
      var traversalPattern = new TraversalPattern();
      traversalPattern.AddType(typeName, properties);

      return Traverse(traversalPath, (TraversalPattern)traversalPattern);
    }

    public DynamicPropertyCollection Traverse(TraversalPath traversalPath, TraversalPattern traversalPattern) {
      var props = traversalPath.Traverse(traversalPattern, _folder, _propertyFetcher);
      return new DynamicPropertyCollection(props);
    }

    public Traverser(PropertyFetcher propertyFetcher, ManagedObjectReference folder) {
      _propertyFetcher = propertyFetcher;
      _folder = folder;
    }
  }
}
