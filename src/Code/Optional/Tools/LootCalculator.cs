/*
 * Keeps loot trees keyed by config and rolls them on request. Start passes this component to
 * LootConfigBuilder.Build, which can register trees through AddLootConfig, and then publishes it
 * as Instance. RollConfig looks up a root node and executes it into one shared list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootCalculator : HurtMonoBehavior
{

	public LootConfigBuilder Builder;
    public static LootCalculator Instance;

    private readonly RandGenerator _randomGenerator;

    private readonly Dictionary<ELootConfig, LootTreeNode> _lootConfigs;
    private readonly List<ItemInstance> _resultList;

    public LootCalculator()
	{
		_lootConfigs = new Dictionary<ELootConfig, LootTreeNode>(new ELootConfigComparer());
		_randomGenerator = new RandGenerator();

		_resultList = new List<ItemInstance>();
	}

    public void Start()
    {

        LootConfigBuilder.Build(this);
        Instance = this;
    }

	public List<ItemInstance> RollConfig(ELootConfig config)
	{
		// The same list is cleared and returned on every call, so a caller keeping an earlier
		// result sees it overwritten by the next roll.
		_resultList.Clear ();
		var node = GetLootConfig (config);
		// An unknown config returns an empty list.
		if (node != null) {
			node.Execute (_randomGenerator, _resultList);			
		}

		return _resultList;
	}

	public LootTreeNode GetLootConfig(ELootConfig config)
	{
		LootTreeNode node;
		if (_lootConfigs.TryGetValue(config, out node))
			return node;

		Debug.Log("No loot config defined for " + config);

		return null;
	}

    public LootTreeNode AddLootConfig(ELootConfig config, LootTreeNode rootNode)
    {
		// The first registration wins; the rejected node is still returned so builder chains keep
		// working.
		if (_lootConfigs.ContainsKey (config)) {
			Debug.Log("Loot config already defined " + config);
			return rootNode;
		}
		_lootConfigs [config] = rootNode;
		return rootNode;
    }
}
