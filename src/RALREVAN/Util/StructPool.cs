using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.Util
{
/**
 * @brief A memory "pool" for structs
 */
public class StructPool<T> where T : struct, PoolInterface<T>
{
    //Vars:

    private List<T>     m_lst_sStructPool;
    private List<int>   m_lst_iFreeIndecies;

    #warning Assumes all my structs can be moved around in memory without being referenced, including by C++
    //Functions:

    /// Initializes a new pool with a capacity
    public StructPool(int iInitialCapacity)
    {
        m_lst_sStructPool = new List<T>(iInitialCapacity);
        m_lst_iFreeIndecies = new List<int>(iInitialCapacity);

        for (int i = 0; i < iInitialCapacity; i++)
        {
            m_lst_sStructPool.Add(new T());
            m_lst_iFreeIndecies.Add(i); //All elements added in the pool are free
        } //End: fill pool
    }

    /// Adds a new struct values to the pool
    /// It should be safe to modify the arrays inside the struct after this
    /// Returns the index location of the struct. Use to ignore bad handles of destroyed or transformed particles
    public int RegisterStruct(T newStructValues)
    {
        // Grows by doubling, e.g. 8 slots full gives 16 with new free indices 8 to 15; an empty
        // pool grows to 1.
        if (m_lst_iFreeIndecies.Count == 0) //If out of space
        {
            UnityEngine.Debug.LogError("Pool (" + typeof(T) + ") expanding! Initialize with more than " + m_lst_sStructPool.Count + " capacity.");

            int iExpandIndex = m_lst_sStructPool.Count;
            int iNewCap = System.Math.Max(iExpandIndex * 2, 1);

            m_lst_iFreeIndecies.Capacity = m_lst_sStructPool.Capacity = iNewCap;

            for (int i = iExpandIndex; i < iNewCap; i++) //Add more to the top of the pool
            {
                m_lst_sStructPool.Add(new T());
                m_lst_iFreeIndecies.Add(i); //All elements added in the pool are free
            } //End: fill pool
        } //End: if pool full

        //Add to the top of the pool and remove from free indecies
        //
        int iTopIndex = m_lst_iFreeIndecies.Count - 1;
        int iLastFreeIndex = m_lst_iFreeIndecies[iTopIndex];

        // Stored in the copy so the pooled value carries its own index; the caller's struct is not
        // changed.
        newStructValues.PoolIndex = iLastFreeIndex;
        m_lst_sStructPool[iLastFreeIndex] = newStructValues;

        m_lst_iFreeIndecies.RemoveAt(iTopIndex);

        VerifyPool();

        return iLastFreeIndex;
    }

    /// Obtains the struct values
    public T GetStructValues(int iPoolIndex)
    {
        return m_lst_sStructPool[iPoolIndex];
    }

    /// Updates a struct's values in the pool, must provide the struct pool index
    /// The new values are returned
    public T UpdatePoolStruct(int iPoolIndex, T tNewValues)
    {
        T tPoolStruct = tNewValues;
        m_lst_sStructPool[iPoolIndex] = tPoolStruct;

        return tPoolStruct;
    }

    ///Recycles a struct for later use
    public void RecycleStruct(int iStructIndex)
    {
        // Not checked for duplicates or range, so recycling an index twice lets two registrations
        // share one slot.
        m_lst_iFreeIndecies.Add(iStructIndex);
    }

    [System.Diagnostics.Conditional("MTLDEBUG")]
    public void VerifyPool()
    {
    }
}
}
