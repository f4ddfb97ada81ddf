/*
 * Lazily provides a shared Coroutiner, creating an empty GameObject to hold it on first access or
 * after the old one is destroyed.
 */
using UnityEngine;

public class Coroutiner : MonoBehaviour
{
    private static Coroutiner m_instance;
    public static Coroutiner Instance
    {
        get
        {
            if(m_instance == null)
            {
                GameObject go = new GameObject();
                m_instance = go.AddComponent<Coroutiner>();
            }
            return m_instance;
        }
    }
}
