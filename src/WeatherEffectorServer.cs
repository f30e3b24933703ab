using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class created to handle server aspects of environmental effectors such as buffs/debuffs
/// trigger volume detection, effect dispatch and prerequisites, environmental damage application
/// </summary>
public class WeatherEffectorServer : WeatherEffector
{
    /// <summary>
    /// These cap how many queued colliders and affected objects are handled per frame or call.
    /// </summary>
    public const int AddRemoveLimit    = 50;
    public const int UpdateLimit       = 50;
    
    private Queue<IBiomeAffectedObject>      _updateList;         //List to apply over time so minimise frame drops
    private List<IBiomeAffectedObject>       _affectedObjects;    //List of entities affected by effector
    private List<IBiomeAffectedObject>       _players;            //player specific instance caching of player type for less queue processing overhead
    private List<EntityEffectSet>            _entityEffects;      //set of effects to be applied to valid affected objcts
    
    private Dictionary<Collider, IBiomeAffectedObject>   _colliderEntityMapping;  // mapping of the entity colliders to their game object

    private Queue<Collider>                  _objectsToAdd;       //lists to manage timesliced addition/removal of objects
    private Queue<Collider>                  _objectsToRemove;   

    private Coroutine                        _tearDownCoroutine;    //track state so cant end early or launch multiples of each
    private Coroutine                        _addRemoveCoroutine;    //so state can be analysed and accessed

    private void Awake()
    {
        _objectsToAdd          = new Queue<Collider>();
        _objectsToRemove       = new Queue<Collider>();
        _affectedObjects        = new List<IBiomeAffectedObject>();
        // WeatherType must be set before Awake.
        _entityEffects          = WeatherConfigurationBuilder.GetConfiguration(WeatherType).EntityEffectSets;

        _colliderEntityMapping = new Dictionary<Collider, IBiomeAffectedObject>();
        _updateList            = new Queue<IBiomeAffectedObject>();
        _players               = new List<IBiomeAffectedObject>(); 
    }

    protected override void Init()
    {
        // clear lists to init new
        _affectedObjects.Clear();
        // Init can run again, so everything from a previous lifetime is cleared first.
        _colliderEntityMapping.Clear();
        _objectsToAdd.Clear();
        _objectsToRemove.Clear();
        _updateList.Clear();
        _players.Clear();
        
        // Any previous add/remove loop is stopped so only one ever runs.
        if (_addRemoveCoroutine != null)
            StopCoroutine(_addRemoveCoroutine);
        _addRemoveCoroutine = StartCoroutine(SlowAddRemove()); //start up routine for add/remove
        
        //get and sync client seed and wind vector, server client required to be identical
        Seed = Mathf.CeilToInt(Time.time); //seed using but cieling to int so its smooth between client and server.  every frame not sent due to bandwidth
        // This order must match RPCServerSyncClient: seed, then duration, then wind. Otherwise the
        // client draws different values.
        Random.seed = Seed; //use to sync random num gen for generation of effects biased towards a weight

        TotalDuration = Random.Range(LifeTimeRange.x, LifeTimeRange.y); //how long effectors will exist for before exist and destroying

        LocalWind = GetNormalizedFlatDir(); //ararnge wind for direction calcs (snow/rain buffeting)
        RPC("RPCServerSyncClient", (uLink.RPCMode)13, Seed, (float)uLink.NetworkTime.serverTime); //send raw network float sendtime, but redo in client so it matches up with server time when initlaised

        // Set last, after the client has been sent the seed.
        IsInitialised = true;
    }

    /*  Update lists of objects to add/remove in update so timesliced 
     */
    public void OnTriggerEnter(Collider other)
    {
        _objectsToAdd.Enqueue(other);
    }
    public void OnTriggerExit(Collider other)
    {
        _objectsToRemove.Enqueue(other);
    }

    /* Uses Time Slice management to prevent major frame time drops if objects constantly enter
     * exit the trigger volume.  Uses division via limit tuneable variable
     * Adds unique items and checks colliders against mapping
     * Removes any in queue if not empty
     */
    private IEnumerator SlowAddRemove()
    {
        while (true)
        {
            // New entries are ignored while tearing down, but removals continue so TearDown's wait
            // can finish.
            if (_tearDownCoroutine == null)
            {
                
                for (var i = 0; i < AddRemoveLimit && i < _objectsToAdd.Count; i++) //cesil time slicing to distribune over time - less major fps frame time issues
                {
                    //otherwise update lists to add objects inside volume
                    var coll = _objectsToAdd.Dequeue();

                    // Equals(null) also catches destroyed Unity objects that are not C# null.
                    if (coll == null || coll.Equals(null))
                        continue;

                    var biomeObj = coll.gameObject.GetComponentByInterface<IBiomeAffectedObject>();

                    if (biomeObj == null)
                    {
                        // If the collider's object lacks the interface, its
                        // EntityStatsTriggerProxy leads to the owning stats object.
                        var entTrigProxy = coll.gameObject.GetComponent<EntityStatsTriggerProxy>(); //if interface component doesnt exist, likely it uses a proxy for an attached trigger
                        if (entTrigProxy == null)
                            continue;
                        biomeObj = entTrigProxy.Stats.gameObject.GetComponent<IBiomeAffectedObject>();

                        if (biomeObj == null)
                            continue;

                    }
                        
                    AddEntity(biomeObj,coll);
                }   
            }
            //if cant wait for coroutine to readd just remove it from the lists
            for (var i = 0; i < AddRemoveLimit && i < _objectsToRemove.Count; i++)
            {
                //remove objects which have left the volume in update lists
                var coll = _objectsToRemove.Dequeue();
                // Colliders with no mapping are skipped. These include objects already removed on
                // death, or a second collider of an already-added object.
                IBiomeAffectedObject biomeObj;
                if (!_colliderEntityMapping.TryGetValue(coll, out biomeObj))
                    continue; //entity not in list as probably removed explicitly by death and removal from lists

                RemoveEntity(biomeObj, coll);
            }
            yield return null;
        }
    }

    /// <summary>
    /// manages attachment to game objects which are valid in mappings, as well as conserving calculations performed
    /// builds update list and applies any relevant effects. Called based on approximation of timeslice to try and even out frame drops between fps
    /// </summary>
    /// <returns></returns>
    public override float SlowUpdate(float tickSizes)
    {
        // Once expired, teardown starts once and later calls just return 0.1.
        if (TimeAlive > TotalDuration)
        {
            if (_tearDownCoroutine == null)
                _tearDownCoroutine = StartCoroutine(TearDown());
            return  0.1f;
        }
        
        //update any players whilst iterating remaining weighted big list.  less overhead as only for players along with removal of invariants, so update uniquely
        for (var i = 0; i < _players.Count; i++)
        {
            //always update players in wind first for clear feedback
            var player = _players[i];
            // Players are updated on every call, and destroyed ones are removed here.
            if (player == null || player.Equals(null))
            {
                _players.Remove(player);
                continue;
            }

            var weight = GetWeight(player.GetPosition());
            Apply(player, weight);
        }
        
        // The queue is refilled only when empty, so each non-player object is visited once per
        // cycle.
        if (_updateList.Count == 0) //reqpopulate update q as iterated
        {
            for (var i = 0; i < _affectedObjects.Count; i++)
            {
                _updateList.Enqueue(_affectedObjects[i]);
            }
        }
            
        // At most UpdateLimit objects per call. For example, 120 objects take three calls per full
        // pass.
        for (var i = 0; i < UpdateLimit; i++) //process within frame update list - manageable fow now
        {
            if (_updateList.Count == 0)
                break;

            var next = _updateList.Dequeue();
            if (next == null || next.Equals(null))
            {
                _affectedObjects.Remove(next);
                continue;
            }

            var weight = GetWeight(next.GetPosition());
            
            Apply(next, weight);
        }
        // The return value grows with non-player count. For example, 60 objects give 2.
        return _affectedObjects.Count/30f;
    }

    /// <summary>
    /// performs actual effect logic to entity for validity of effect prerequisites, weighting and sets flag for others
    /// </summary>
    private void Apply(IBiomeAffectedObject biomeObject, float weight)
    {
        var eStats = biomeObject.GetEntityStats();

        for (var i = 0; i < _entityEffects.Count; i++)
        {
            //do any effect wide checks such as sun level or snow level and set flags
            var entityEffectSet = _entityEffects[i];

            // Sun effects are skipped entirely at night.
            if (entityEffectSet.Type == EClimateEffectorEffectType.Sun && !Singleton<TimeManager>.Instance.GetIsDay())
                continue;

            // The wind direction is pushed into the effect set before it is applied.
            if (entityEffectSet.Type == EClimateEffectorEffectType.LocalWind)
                entityEffectSet.SetRaycastDir(LocalWind);

            _entityEffects[i].Apply(eStats, weight, CurrentLifetimeWeight);    
        }
        
    }

    /// <summary>
    /// coroutine to manage termination of effect without disrupting add/remove/update functionality to allow for controlled
    /// destruction to prevent memory leaks
    /// </summary>
    private System.Collections.IEnumerator TearDown()
    {
        //coroutine to terminate slowly so queues of both lists can be emptied without being added to again
        foreach (var entry in _colliderEntityMapping)
        {
            // Every tracked collider is queued for removal so SlowAddRemove applies weight 0 to
            // each.
            _objectsToRemove.Enqueue(entry.Key);
        }

        // Waits until SlowAddRemove has drained the queue. No adds occur meanwhile, since the
        // teardown handle is non-null.
        while (_objectsToRemove.Count > 0)
        {
            yield return null;
        }

        _tearDownCoroutine = null; //set to null so any update calls will not attempt to see coroutine as mid flow but completed/destroyed
        // The handle is cleared before NetDestroy.
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    private void OnEntityDie(IBiomeAffectedObject biomeObject)
    {
        //remove entity when it dies -  player/ai/npc etc same interface requirements.  remove all effect on destroyal regardless of lingering effect
        //manage state to prevent feedback issues.  terminate if an entity is in it because it died so death interactions are consistent

        RemoveEntity(biomeObject);
    }

    /// <summary>
    /// adds an entity by updating affected entities, splitting out players and delegating death actions, updating mappings
    /// </summary>
    private void AddEntity(IBiomeAffectedObject biomeObject, Collider other)
    {
        //add a new entity to mappings for updating
        if(_affectedObjects.Contains(biomeObject) || _players.Contains(biomeObject))
            return;

        // Death removes the entity directly, with no collider known.
        biomeObject.OnEntityDie.AddListener(OnEntityDie);

        // A PlayerStatManager in a parent marks the entry as a player, updated on every call
        // instead of in the queue.
        if (other.GetComponentInParent<PlayerStatManager>() == null)
            _affectedObjects.Add(biomeObject);
        else
            _players.Add(biomeObject);

        // Only the first collider that added an object is mapped, because duplicates return
        // earlier.
        _colliderEntityMapping.Add(other, biomeObject);
    }

    /// <summary>
    /// removes and applies appropriate interactions for exit of entity from affected volume - if a player revert additives etc, if not invarianyt so just remove
    /// </summary>
    /// <param name="biomeObject"></param>
    /// <param name="coll"></param>
    private void RemoveEntity(IBiomeAffectedObject biomeObject, Collider coll = null)
    {
        // Applying weight 0 before removal lets effects respond to the entity leaving.
        Apply(biomeObject, 0f);

        _affectedObjects.Remove(biomeObject);
        _players.Remove(biomeObject);
        
        if (coll != null)
            _colliderEntityMapping.Remove(coll);
        else
        {
            // Without a collider, the mapping is searched by value.
            foreach (var entry in _colliderEntityMapping)
            {
                if (entry.Value == biomeObject)
                {
                    _colliderEntityMapping.Remove(entry.Key);
                    // Returns right after removing, since continuing the foreach over a modified
                    // Dictionary would throw.
                    return;
                }
            }
        }
    }
}
