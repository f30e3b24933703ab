/// <summary>
/// Keeps one queue of reusable instances per type, created with parameterless constructors through
/// Activator.CreateInstance. GetTypePool builds a type's queue on first use and prefills it with
/// PoolAttribute.InitialPool instances, or 5 when the attribute is absent. EagerAllocate builds
/// those queues up front for attributed types not marked Lazy. Taking from an empty queue doubles
/// the type's stock, and releasing puts an object back. _totalCapacity holds the total number of
/// instances created per type, and the dump methods report that number.
/// </summary>
public class ClassInstancePool : Singleton<ClassInstancePool> {
    private readonly System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.Queue<object>> _classPool;
    private readonly System.Collections.Generic.Dictionary<System.Type, int> _totalCapacity;
    private readonly System.Type _poolAttribute;
    
    protected ClassInstancePool() {
        _classPool = new System.Collections.Generic.Dictionary<System.Type, System.Collections.Generic.Queue<object>>();
        _totalCapacity = new System.Collections.Generic.Dictionary<System.Type, int>();
        _poolAttribute = typeof (PoolAttribute);
    }

    public void EagerAllocate() {
        System.Reflection.Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
        for (var i = 0; i < assemblies.Length; i++) {
            System.Type[] assemblyTypes = assemblies[i].GetTypes();
            for (var j = 0; j < assemblyTypes.Length; j++) {
                // Types without PoolAttribute, or marked Lazy, are skipped here and get their
                // queue on first use.
                System.Attribute attribute = System.Attribute.GetCustomAttribute(assemblyTypes[j], _poolAttribute);
                if (attribute == null) {
                    continue;
                }
                
                PoolAttribute poolAttribute = (PoolAttribute) attribute;
                if (poolAttribute.Lazy) {
                    continue;
                }
                
                GetTypePool(assemblyTypes[j]);
            }
        }
    }
    
    public T GetNewInstance<T>() where T : new() {
        return (T)GetNewInstance(typeof(T));
    }

    public object GetNewInstance(System.Type type) {
        var typePool = GetTypePool(type);
        if (typePool.Count == 0) {
            ExpandTypePool(typePool, type);
            // _totalCapacity has just doubled, so with the default of 5 this first fires after
            // eleven expansions, at 10240 instances.
            if (_totalCapacity[type] > 10000) {
                UnityEngine.Debug.LogWarning("Generic " + type.Name + " pool getting very large " + _totalCapacity[type]);
            }
        }
        
        return typePool.Dequeue();
    }

    private void ExpandTypePool(System.Collections.Generic.Queue<object> typePool, System.Type type) {
        // _totalCapacity equals the number of instances already made, so adding that many doubles
        // the stock. A type that started at 5 gets 5 more and records 10, then 10 more and records
        // 20. With a count of zero nothing is added, and the Dequeue in GetNewInstance throws
        // InvalidOperationException.
        var expandCount = _totalCapacity[type];
        for (var i = 0; i < expandCount; i++) {
            typePool.Enqueue(System.Activator.CreateInstance(type));
        }
        _totalCapacity[type] = expandCount * 2;
    }

    public void ReleaseInstance(object instance) {
        // Pools by runtime type, so a derived object goes to the derived type's queue. An instance
        // that never came from the pool is accepted too.
        var typePool = GetTypePool(instance.GetType());
        typePool.Enqueue(instance);
    }
    
    public void ReleaseInstanceExplicit<T>(T instance) {
        // Pools by the static type T instead. A derived object passed as its base type lands in
        // the base queue, and GetNewInstance for the base type can later hand it out.
        var typePool = GetTypePool(typeof(T));
        typePool.Enqueue(instance);
    }

    private System.Collections.Generic.Queue<object> GetTypePool(System.Type type) {
        System.Collections.Generic.Queue<object> typeQueue;
        if (!_classPool.TryGetValue(type, out typeQueue)) {
            var typeAttribute = System.Attribute.GetCustomAttribute(type, _poolAttribute) as PoolAttribute;
            // Types without the attribute, including ones first seen through ReleaseInstance,
            // start with 5 instances.
            var typeCount = 5;
            if (typeAttribute != null) {
                typeCount = typeAttribute.InitialPool;
            }
            typeQueue = new System.Collections.Generic.Queue<object>(typeCount);
            _classPool[type] = typeQueue;
            _totalCapacity[type] = typeCount;
            for (var i = 0; i < typeCount; i++) {
                typeQueue.Enqueue(System.Activator.CreateInstance(type));
            }
        }

        return typeQueue;
    }
    
    public void DumpPoolCounts(System.Text.StringBuilder sb) {
        // Reports the total instances created per type, not how many are currently waiting in the
        // queue.
        foreach (var kvp in _totalCapacity) {
            sb.AppendLine("\t" + kvp.Key + " : " + kvp.Value);
        }
    }

    public string[] DumpPoolNames() {
        var names = new System.Collections.Generic.List<string>();

        foreach (var kvp in _totalCapacity) {
            names.Add(kvp.Key.ToString());
        }
        return names.ToArray();
    }


    public string[] DumpPoolCountsRaw() {
        var counts = new System.Collections.Generic.List<string>();
        
        foreach (var kvp in _totalCapacity) {
            counts.Add(kvp.Value.ToString());
        }
        return counts.ToArray();
    }
    
    public void ReleaseAllOfType<T>() {
        var typePool = GetTypePool(typeof(T));
        // Only the queued instances are dropped. _totalCapacity keeps its value, so the next
        // expansion still creates that many.
        typePool.Clear();
    }
}
