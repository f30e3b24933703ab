using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class BaseStorage : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    public int Capacity { get; set; }

    public bool CanLoot { get; set; }

    public bool CanDeposit { get; set; }
	
	// Update is called once per frame
	void Update () {
	
	}

    public Dictionary<int, IItem> Items { get; set; }
    /// <summary>
    /// Returns false for every item unless overridden.
    /// </summary>
    public virtual bool GiveItem(IItem item)
    {
        return false;
    }
}
