namespace Autodesk.GeometryUtilities.BRepAPI;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents a collection of topological entities.
/// </summary>
public class TopologyCollection<T> : IEnumerable<T> where T : TopologicalEntity
{
    private readonly List<T> _collection = new List<T>();

    /// <summary>
    /// Creates a new instance of the <see cref="TopologyCollection{T}"/> class. Exposed as a construction method only for cloning process.
    /// </summary>
    internal TopologyCollection() { }

    /// <summary>
    /// Add an item to this collection.
    /// </summary>
    /// <exception cref="DuplicateEntityException">Entity is already added to this collection.</exception>
    internal void Add(T entity)
    {
        // Duplicates are checked by reference or Equals, which makes Add linear in the collection
        // size.
        if (_collection.Contains(entity))
            throw new DuplicateEntityException("Collection already contains the entity.");

        _collection.Add(entity);
    }

    /// <summary>
    /// Indicates the count of entities in this collection.
    /// </summary>
    public int Count => _collection.Count;

    /// <summary>
    /// Clear this collection.
    /// </summary>
    public void Clear() { _collection.Clear(); }

    /// <summary>
    /// Indicates whether this collection contains the entity.
    /// </summary>
    public bool Contains(T entity) { return _collection.Contains(entity); }

    /// <summary>
    /// Find the index of the item from this collection.
    /// </summary>
    public int IndexOf(T entity) { return _collection.IndexOf(entity); }

    /// <summary>
    /// Modifying the collection while enumerating it throws, because the underlying List enumerator
    /// detects the change.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
        foreach (T item in _collection)
            yield return item;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Remove specific entity from this collection.
    /// </summary>
    /// <exception cref="EntityNotFoundException">Entity not found in this collection.</exception>
    public void Remove(T entity)
    {
        // Removing a missing entity throws instead of quietly returning false.
        if (!_collection.Contains(entity))
            throw new EntityNotFoundException("Entity was not found.");

        _collection.Remove(entity);
    }

    public T this[int index]
    {
        get {
            // An out-of-range index throws IndexOutOfRangeException rather than the List's
            // ArgumentOutOfRangeException.
            if (index < 0 || index >= _collection.Count)
                throw new IndexOutOfRangeException("Index was out of range.");

            return _collection[index]; 
        }
    }
}
