using UnityEngine;

/// <summary>
/// A behaviour with one instance reachable through the static _instance: EnsureInstance finds the one in the
/// scene, or creates an object named GetName() holding it.
/// </summary>
public class GenericSingletonBehaviour<T> : MonoBehaviour where T : GenericSingletonBehaviour<T>
{
    protected static T _instance;

    protected static void EnsureInstance()
    {
        if (_instance != null)
            return;

        _instance = FindObjectOfType<T>(true);

        if (_instance == null)
        {
            var holder = new GameObject(typeof(T).Name);
            _instance = holder.AddComponent<T>();
            holder.name = _instance.GetName();
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null)
            _instance = (T)this;
    }

    public virtual string GetName()
    {
        return typeof(T).Name;
    }
}
