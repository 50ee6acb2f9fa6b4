/*
 * Builds vSphere property-collector requests rooted at one managed object and blocks until the
 * fetcher has delivered every matching object content, which is returned as an array. The
 * traversal spec list is the shared state: constructors or subclasses fill it, CreateSelectSpec
 * exposes it as the select set, and CreateObjectSpec attaches that set to the root unless a set is
 * passed in.
 */
using System.Collections.Generic;
using System.Linq;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
  internal class TraversalPath 
  {
    /// <summary>
    /// Returns null instead of an empty array when no specs exist, so the root object gets no
    /// select set and nothing beyond it is visited.
    /// </summary>
    protected virtual SelectionSpec[] CreateSelectSpec() {
      if (TraversalSpecs.Count > 0) {
        return TraversalSpecs.ToArray();
      }

      return null;
    }

    public List<TraversalSpec> TraversalSpecs 
    {
      get {
        return _traversalSpecs;
      }
    }

    private readonly List<TraversalSpec> _traversalSpecs = new List<TraversalSpec>();

    public TraversalPath() {}

    public TraversalPath(TraversalSpec traversalSpec) {
      if (traversalSpec != null) {
        _traversalSpecs.Add(traversalSpec);
      }
    }

    protected virtual bool IsSkipRootFolder() {
      return false;
    }

    protected ObjectSpec CreateObjectSpec(ManagedObjectReference folder, SelectionSpec[] set = null) {
      return new ObjectSpec
      {
        obj = folder,
        skip = IsSkipRootFolder(),
        skipSpecified = true,
        selectSet = set ?? CreateSelectSpec(),
      };
    }

    /// <summary>
    /// A null or empty property list sets all to true, so CreatePropertySpec("Datastore") asks for
    /// every Datastore property.
    /// </summary>
    static private PropertySpec CreatePropertySpec(string typeName, params string [] properties) {
      return new PropertySpec
      {
        all = (properties == null || properties.Count() == 0),
        pathSet = properties,
        type = typeName,
        allSpecified = true,
      };
    }

    /// <summary>
    /// Because an explicit set is passed, the instance's own specs are not used; the unnamed inline
    /// spec follows pathToGet one step from managedObjectRef and does not recurse.
    /// </summary>
    public ObjectContent [] Traverse(ManagedObjectReference managedObjectRef, PropertyFetcher propertyFetcher, string pathToGet, 
      string typeToGet, params string [] propertiesToGet) 
    {
      var objectContents = new List<ObjectContent>();

      // The callback appends each delivered object content, and Wait blocks until the fetch ends,
      // so the list is complete before ToArray copies it.
      propertyFetcher.GetPropertiesAsync
        (
          CreateObjectSpec(managedObjectRef, new [] {
            new TraversalSpec {
              type = managedObjectRef.type,
              path = pathToGet,
              skip = false,
              skipSpecified = true,
            },
          }), 
          CreatePropertySpec(typeToGet, propertiesToGet),
          (objectContent) => objectContents.Add(objectContent)
        ).Wait();
      return objectContents.ToArray();
    }

    public ObjectContent [] Traverse(TraversalPattern traversalPattern, ManagedObjectReference folder, PropertyFetcher propertyFetcher) {
      var objectContents = new List<ObjectContent>();

      propertyFetcher.GetPropertiesAsync(new [] { CreateObjectSpec(folder) }, traversalPattern,
        (objectContent) => objectContents.Add(objectContent)).Wait();
      return objectContents.ToArray();
    }
  }
}
