using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Firebase.Database;

/// <summary>
/// A saved value. It lives in PlayerPrefs under its path (its key, under its parent's path when it
/// is a child, e.g. "activeQuests/0/index") and, when registered with SaveCentral, in the cloud
/// save under the same path. Every pref keeps the value the cloud held at the last sync, so a
/// merge can tell what changed on each side.
/// </summary>
public abstract class Pref
{
    public enum MergeType { Local, Greater, Lower, Incremental, UploadChanges }

    public string key;
    public string parentKey;
    public PrefParent parent;

    protected Pref(string _key, string _parentKey)
    {
        key = _key;
        parentKey = _parentKey;
    }

    public string path
    {
        get
        {
            string p = parent != null ? parent.path : parentKey;
            return string.IsNullOrEmpty(p) ? key : p + "/" + key;
        }
    }

    /// <summary>
    /// Reads the stored value, once. A pref built with load false is read here on first use, so a
    /// child registered after construction is read under its final path.
    /// </summary>
    public abstract void Load();

    /// <summary>
    /// Adds "_path + key" and its value to an upload; parents and arrays add their children under
    /// "_path + key/". With _changedOnly only values changed since the last sync are added.
    /// </summary>
    public abstract void UploadReq(Dictionary<string, object> _dict, string _path, bool _changedOnly);

    /// <summary>
    /// Merges with this pref's node inside _node (the cloud node that holds it). Returns whether the
    /// device's value changed.
    /// </summary>
    public abstract bool Merge(DataSnapshot _node);

    /// <summary>
    /// Whether the value differs from the one the cloud held at the last sync.
    /// </summary>
    public abstract bool NeedsUpdate();

    /// <summary>
    /// The last upload reached the cloud: the values it sent are now the synced ones.
    /// </summary>
    public abstract void EndedUpload();

    protected static DataSnapshot Child(DataSnapshot _node, string _key)
    {
        if (_node != null && _node.HasChild(_key))
        {
            foreach (DataSnapshot c in _node.Children)
            {
                if (c.Key == _key)
                {
                    return c;
                }
            }
        }
        return null;
    }
}

/// <summary>
/// A single saved value of type T. content is the default until a value is stored.
/// </summary>
public abstract class Pref<T> : Pref
{
    public MergeType merge;

    T m_content;
    T defaultContent;
    T synced;
    T sent;
    bool loaded;
    bool sending;

    /// <summary>
    /// _load true reads the stored value now, for a pref whose path is final; false reads it on
    /// first use, as children do, since Register gives them their path later.
    /// </summary>
    protected Pref(string _key, MergeType _merge, T _default, bool _load, string _parentKey) : base(_key, _parentKey)
    {
        merge = _merge;
        defaultContent = _default;
        m_content = _default;
        synced = _default;
        if (_load)
        {
            Load();
        }
    }

    public T content
    {
        get
        {
            Load();
            return m_content;
        }
    }

    /// <summary>
    /// Stores the value in PlayerPrefs. _save true also writes PlayerPrefs to disk at once; false
    /// leaves that to the next save (the engine's, at the end of the frame or on leaving).
    /// </summary>
    public void SetValue(T _value, bool _save = true)
    {
        Load();
        m_content = _value;
        Write(path, _value);
        if (_save)
        {
            PlayerPrefs.Save();
        }
    }

    public override void Load()
    {
        if (!loaded)
        {
            loaded = true;
            m_content = Read(path, defaultContent);
            synced = Read(syncedKey, defaultContent);
        }
    }

    string syncedKey
    {
        get { return "synced/" + path; }
    }

    protected abstract T Read(string _key, T _default);
    protected abstract void Write(string _key, T _value);

    /// <summary>
    /// Incremental merge: the cloud value plus what the device added since the last sync. Values
    /// that cannot be added keep the side that changed.
    /// </summary>
    protected virtual T Sum(T _local, T _cloud, T _synced)
    {
        return Same(_local, _synced) ? _cloud : _local;
    }

    static bool Same(T _a, T _b)
    {
        return EqualityComparer<T>.Default.Equals(_a, _b);
    }

    public override void UploadReq(Dictionary<string, object> _dict, string _path, bool _changedOnly)
    {
        if (_changedOnly && !NeedsUpdate())
        {
            return;
        }
        sent = content;
        sending = true;
        _dict[_path + key] = sent;
    }

    public override bool NeedsUpdate()
    {
        return !Same(content, synced);
    }

    public override void EndedUpload()
    {
        if (sending)
        {
            sending = false;
            synced = sent;
            Write(syncedKey, synced);
        }
    }

    public override bool Merge(DataSnapshot _node)
    {
        DataSnapshot node = Child(_node, key);
        // Nothing in the cloud: the device's value stays and goes up with the next upload.
        if (node == null)
        {
            return false;
        }
        T local = content;
        T cloud = (T)Convert.ChangeType(node.Value, typeof(T), CultureInfo.InvariantCulture);
        T merged = local;
        switch (merge)
        {
            case MergeType.Greater:
                merged = Comparer<T>.Default.Compare(cloud, local) > 0 ? cloud : local;
                break;
            case MergeType.Lower:
                merged = Comparer<T>.Default.Compare(cloud, local) < 0 ? cloud : local;
                break;
            case MergeType.Incremental:
                merged = Sum(local, cloud, synced);
                break;
            case MergeType.UploadChanges:
                merged = Same(local, synced) ? cloud : local;
                break;
        }
        synced = cloud;
        Write(syncedKey, cloud);
        if (Same(merged, local))
        {
            return false;
        }
        SetValue(merged, false);
        return true;
    }
}

public class PrefInt : Pref<int>
{
    public PrefInt(string _key, MergeType _merge, int _default, bool _load = false, string _parentKey = null) : base(_key, _merge, _default, _load, _parentKey)
    {
    }

    public void Add(int _delta)
    {
        SetValue(content + _delta);
    }

    protected override int Read(string _key, int _default)
    {
        return PlayerPrefs.GetInt(_key, _default);
    }

    protected override void Write(string _key, int _value)
    {
        PlayerPrefs.SetInt(_key, _value);
    }

    protected override int Sum(int _local, int _cloud, int _synced)
    {
        return _cloud + _local - _synced;
    }
}

public class PrefLong : Pref<long>
{
    public PrefLong(string _key, MergeType _merge, long _default, bool _load = false) : base(_key, _merge, _default, _load, null)
    {
    }

    // PlayerPrefs holds no 64-bit numbers, so the value is kept as text.
    protected override long Read(string _key, long _default)
    {
        return PlayerPrefs.HasKey(_key) ? long.Parse(PlayerPrefs.GetString(_key), CultureInfo.InvariantCulture) : _default;
    }

    protected override void Write(string _key, long _value)
    {
        PlayerPrefs.SetString(_key, _value.ToString(CultureInfo.InvariantCulture));
    }

    protected override long Sum(long _local, long _cloud, long _synced)
    {
        return _cloud + _local - _synced;
    }
}

public class PrefFloat : Pref<float>
{
    public PrefFloat(string _key, MergeType _merge, float _default) : base(_key, _merge, _default, false, null)
    {
    }

    protected override float Read(string _key, float _default)
    {
        return PlayerPrefs.GetFloat(_key, _default);
    }

    protected override void Write(string _key, float _value)
    {
        PlayerPrefs.SetFloat(_key, _value);
    }

    protected override float Sum(float _local, float _cloud, float _synced)
    {
        return _cloud + _local - _synced;
    }
}

public class PrefBool : Pref<bool>
{
    public PrefBool(string _key, MergeType _merge, bool _default, bool _load = false) : base(_key, _merge, _default, _load, null)
    {
    }

    protected override bool Read(string _key, bool _default)
    {
        return PlayerPrefs.GetInt(_key, _default ? 1 : 0) != 0;
    }

    protected override void Write(string _key, bool _value)
    {
        PlayerPrefs.SetInt(_key, _value ? 1 : 0);
    }
}

/// <summary>
/// null is a valid value: it is stored as no key, so it reads back as the default (null for the
/// prefs that set it).
/// </summary>
public class PrefString : Pref<string>
{
    public PrefString(string _key, MergeType _merge, string _default, bool _load = false, string _parentKey = null) : base(_key, _merge, _default, _load, _parentKey)
    {
    }

    protected override string Read(string _key, string _default)
    {
        return PlayerPrefs.HasKey(_key) ? PlayerPrefs.GetString(_key) : _default;
    }

    protected override void Write(string _key, string _value)
    {
        if (_value == null)
        {
            PlayerPrefs.DeleteKey(_key);
        }
        else
        {
            PlayerPrefs.SetString(_key, _value);
        }
    }
}

/// <summary>
/// A node that holds other prefs under its key. _load and _parentKey mean what they mean for a
/// single pref (_load: each child is read as soon as it is registered). _save: the values a merge
/// writes into its children are written to disk at once, as SetValue's _save does.
/// </summary>
public class PrefParent : Pref
{
    List<Pref> children = new List<Pref>();

    bool load;
    bool save;

    public PrefParent(string _key, bool _load, string _parentKey, bool _save) : base(_key, _parentKey)
    {
        load = _load;
        save = _save;
    }

    public void Register(Pref _child)
    {
        _child.parent = this;
        children.Add(_child);
        if (load)
        {
            _child.Load();
        }
    }

    public override void Load()
    {
        foreach (Pref c in children)
        {
            c.Load();
        }
    }

    public override void UploadReq(Dictionary<string, object> _dict, string _path, bool _changedOnly)
    {
        foreach (Pref c in children)
        {
            c.UploadReq(_dict, _path + key + "/", _changedOnly);
        }
    }

    public override bool Merge(DataSnapshot _node)
    {
        DataSnapshot node = Child(_node, key);
        bool changed = false;
        foreach (Pref c in children)
        {
            changed |= c.Merge(node);
        }
        if (save)
        {
            PlayerPrefs.Save();
        }
        return changed;
    }

    public override bool NeedsUpdate()
    {
        foreach (Pref c in children)
        {
            if (c.NeedsUpdate())
            {
                return true;
            }
        }
        return false;
    }

    public override void EndedUpload()
    {
        foreach (Pref c in children)
        {
            c.EndedUpload();
        }
    }
}

/// <summary>
/// A fixed number of ints, element i stored under the array's path and "/i".
/// </summary>
public class PrefIntArray : PrefParent
{
    public PrefInt[] prefs;

    public PrefIntArray(string _key, MergeType _merge, int _default, int _length, bool _load) : base(_key, _load, string.Empty, false)
    {
        prefs = new PrefInt[_length];
        for (int i = 0; i < _length; i++)
        {
            prefs[i] = new PrefInt(i.ToString(), _merge, _default);
            Register(prefs[i]);
        }
    }
}

/// <summary>
/// A fixed number of bools, element i stored under the array's path and "/i".
/// </summary>
public class PrefBoolArray : PrefParent
{
    public PrefBool[] prefs;

    public PrefBoolArray(string _key, MergeType _merge, bool _default, int _length, bool _load) : base(_key, _load, string.Empty, false)
    {
        prefs = new PrefBool[_length];
        for (int i = 0; i < _length; i++)
        {
            prefs[i] = new PrefBool(i.ToString(), _merge, _default);
            Register(prefs[i]);
        }
    }
}
