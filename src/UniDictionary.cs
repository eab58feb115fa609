/*
 * Key/value map kept as two parallel lists so Unity can serialize it; entry i of keys pairs with
 * entry i of values. Add ignores a key that is already present instead of replacing its value, and
 * ChangeValue only updates existing keys. Every lookup scans linearly.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UniDictionary<Key, Value>
{
    [SerializeField]
    private List<Key> keys = new List<Key>();
    [SerializeField]
    private List<Value> values = new List<Value>();

    public void Add(Key key, Value value)
    {
        if (keys.Contains(key)) return;
        keys.Add(key);
        values.Add(value);
    }

    public void Remove(Key key)
    {
        if (!keys.Contains(key)) return;
        int index = keys.IndexOf(key);
        keys.RemoveAt(index);
        values.RemoveAt(index);
    }

    public bool TryGetValue(Key key, out Value value)
    {
        // If the lists differ in length, index pairing no longer holds, so both are emptied and
        // the lookup reports a miss.
        if(keys.Count != values.Count)
        {
            keys.Clear();
            values.Clear();
            value = default(Value);
            return false;
        }
        if (!keys.Contains(key)) { value = default(Value); return false; }
        int index = keys.IndexOf(key);
        value = values[index];
        return true;
    }

    public void ChangeValue(Key key, Value value)
    {
        if (!keys.Contains(key)) return;
        int index = keys.IndexOf(key);
        values[index] = value;
    }

}
