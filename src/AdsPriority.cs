/*
 * Serializable name-and-count entries in a list; AdsButton walks m_Data in order, using m_Name as
 * the fallback ad type.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AdsPriority
{
    public string m_Name;
    public int m_Count;

    public AdsPriority(string name, int count)
    {
        m_Name = name;
        m_Count = count;
    }
}

[System.Serializable]
public class AdsPriorityData
{
    public List<AdsPriority> m_Data = new List<AdsPriority>();
}
