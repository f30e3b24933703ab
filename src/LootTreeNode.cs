/*
 * Builds a weighted loot tree and rolls it. Execute adds this node's own item, then picks children
 * by weight and recurses into each pick, appending everything to the caller's list. The setters
 * return the node so a tree can be built in one chained expression.
 */
using System;
using System.Collections.Generic;

public class LootTreeNode
{

	public IItemGenerator LootResult;
	public int RollCount = 1;
	public bool RollWithoutReplacement = true;

	private double _childrenWeightSum;
	private readonly List<KeyValuePair<double, LootTreeNode>> _children;

	public LootTreeNode()
	{
		_childrenWeightSum = 0;
		_children = new List<KeyValuePair<double, LootTreeNode>>();
	}

	public LootTreeNode AddChild(double weight, LootTreeNode node)
	{
		_children.Add(new KeyValuePair<double, LootTreeNode>(weight, node));
		_childrenWeightSum += weight;
		return this;
	}

	public LootTreeNode AddChildWithFailChance(double weight, float failCount, LootTreeNode node)
	{
		// The node is picked with probability 1/failCount; for failCount 4 the wrapper gives it
		// weight 0.25 and an empty node 0.75.
		var failChance = UnityEngine.Mathf.Clamp01(1f / failCount);

		var temp = new LootTreeNode().AddChild(failChance, node).AddChild(1 - failChance, new LootTreeNode());

		_children.Add(new KeyValuePair<double, LootTreeNode>(weight, temp));
		_childrenWeightSum += weight;
		return this;
	}

	public void Execute(RandGenerator random, List<ItemInstance> items)
	{
		//Add to item list
		if (LootResult != null)
		{
			items.Add(LootResult.GenerateItem(random.Next(1d)));
		}

		//Stop if there are no children
		if (_children.Count == 0)
			return;

		//Ensure we don't roll more than possible
		if (RollWithoutReplacement && RollCount > _children.Count)
			RollCount = _children.Count;

		double tempWeightSum = _childrenWeightSum;
		HashSet<int> alreadyRolled =
			Singleton<ClassInstancePool>.Instance.GetNewInstance<HashSet<int>>();
		alreadyRolled.Clear();

		//Optimize for the case when we're requesting all results
		if (RollCount == _children.Count && RollWithoutReplacement)
		{
			for (var i = 0; i < _children.Count; i++)
			{
				_children[i].Value.Execute(random, items);
			}
		}
		else
		{
			for (int i = 0; i < RollCount; i++)
			{
				// Walks the children, subtracting weights until the roll falls inside one. With
				// weights 2 and 3, a roll of 3.5 skips the first, becomes 1.5 and picks the
				// second.
				var roll = random.Next(tempWeightSum);
				for (int j = 0; j < _children.Count; j++)
				{
					if (RollWithoutReplacement && alreadyRolled.Contains(j))
						continue;

					var child = _children[j];
					if (roll < child.Key)
					{
						//Recalculating weightSum is required to produce correct probability
						if (RollWithoutReplacement)
						{
							// Shrinking the sum keeps the next roll within the weight of the
							// children still available.
							tempWeightSum -= child.Key;
							alreadyRolled.Add(j);
						}

						//Roll child
						child.Value.Execute(random, items);
						break;
					}
					else
						roll -= child.Key;

				}
			}
		}

		alreadyRolled.Clear();
		// The set is borrowed from a pool and must be released on every exit path after it has
		// been taken.
		Singleton<ClassInstancePool>.Instance.ReleaseInstanceExplicit<HashSet<int>>(alreadyRolled);
	}

	public LootTreeNode SetRollCount(int count)
	{
		RollCount = count;
		return this;
	}

	public LootTreeNode SetLootResult(IItemGenerator itemGen)
	{
		LootResult = itemGen;
		return this;
	}

	public LootTreeNode RollWithReplacement()
	{
		RollWithoutReplacement = false;
		return this;
	}

	public LootTreeNode SetRollAll()
	{
		// When rolling without replacement, Execute clamps this to the child count, which leads to
		// the roll-all path.
		RollCount = 99999;
		return this;
	}
}
