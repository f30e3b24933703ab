/// <summary>
/// Fills a LootCalculator with one loot tree for each ELootConfig key that is registered here. Each
/// tree is a nest of LootTreeNode objects joined by chained calls, and its leaves hold
/// ItemGeneratorStatic results with an ItemId, a StackSize and sometimes a RandomVariance. Every
/// key appears in exactly one AddLootConfig call. Two subtrees are built once as locals and then
/// attached to several configs: lootTreeNodePaints has 37 children of weight 0.1 that each give one
/// Paint item, and lootTreeNodeMasks has 18 children of weight 0.1 that each give a mask item with
/// StackSize 2.
/// </summary>
public class LootConfigBuilder
{
	/// <summary>
	/// Does its work only through calculator.AddLootConfig, with one call per key, so the
	/// calculator has to exist before this runs. The results of AddChild chains are stored in
	/// LootTreeNode variables and passed as LootTreeNode arguments, so the code depends on every
	/// builder call returning a LootTreeNode. lootTreeNodePaints and lootTreeNodeMasks are declared
	/// before the parrot, yeti, nomad, Bor and Director configs that use them, as C# requires. The
	/// same node instances are added to each of those trees, so an edit to either local changes the
	/// loot of every config that holds it. SetRollCount and SetRollAll are sometimes called after
	/// the children are added.
	/// </summary>
	public static void Build(LootCalculator calculator)
	{
		// Registers ELootConfig.None with a bare LootTreeNode that has no children and no loot
		// result, so it is the only entry here with nothing to roll.
		calculator.AddLootConfig(ELootConfig.None, new LootTreeNode());
		// Ownership Stake
		calculator.AddLootConfig(ELootConfig.OwnershipStake, new LootTreeNode().SetLootResult(new ItemGeneratorStatic
		{
			ItemId = EItemCode.Amber, StackSize = 2
		}).SetRollAll());

		// PropLootConfig_Plant1
		calculator.AddLootConfig(ELootConfig.PropLootConfig_Plant1, 
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode()
					.AddChild(1, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Wood, StackSize = 4, RandomVariance = 6
						})
					)
				)
				.AddChildWithFailChance(0.1, 2f, new LootTreeNode()
					.AddChild(1, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Bark, StackSize = 1, RandomVariance = 2
						})
					)
				)
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Amber, StackSize = 1
			})
		));
		
		// PropLootConfig_TreeStump
		calculator.AddLootConfig(ELootConfig.PropLootConfig_TreeStump, 
			new LootTreeNode().SetRollCount(2)
				.AddChild(1, new LootTreeNode()
					.AddChild(1, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Wood, StackSize = 1, RandomVariance = 0
						})
					)
				).AddChildWithFailChance(1, 15f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Coal, StackSize = 2, RandomVariance = 0
				})
			));
		
		// PropLootConfig_Rock_7
		calculator.AddLootConfig(ELootConfig.PropLootConfig_Rock_7, 
			new LootTreeNode().SetRollCount(2)
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Flint, StackSize = 1, RandomVariance = 2
					})
				).AddChildWithFailChance(1, 2f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 2
				})
			).AddChild(0.0125f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Magnet, StackSize = 1
				})
			));
		
		// stone_quarry_guaranteed
		calculator.AddLootConfig(ELootConfig.RockQuarry_guaranteed, 
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode().SetRollCount(2)
					.AddChild(30, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.IronOre, StackSize = 2, RandomVariance = 3
						})
					).AddChild(30, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Stone, StackSize = 2, RandomVariance = 5
					})
				))
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(1, 80f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DiamondDust, StackSize = 1
				})
			)
		);
		
		// stone_quarry_guaranteed_2
		calculator.AddLootConfig(ELootConfig.RockQuarry_guaranteed_2, 
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode().SetRollCount(2)
					.AddChild(30, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Metal2Ore, StackSize = 2, RandomVariance = 2
						})
					).AddChild(30, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 3
					})
				))
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(1, 80f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoughDiamond, StackSize = 1
				})
			)
		);
		
		// stone_quarry_guaranteed_3
		calculator.AddLootConfig(ELootConfig.RockQuarry_guaranteed_3, 
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode().SetRollCount(2)
					.AddChild(30, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Metal3Ore, StackSize = 3, RandomVariance = 2
						})
					).AddChild(30, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 3
					})
				))
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(1, 80f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoughDiamond, StackSize = 1
				})
			)
		);
		
		// stone_quarry_guaranteed_4
		calculator.AddLootConfig(ELootConfig.RockQuarry_guaranteed_4, 
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode().SetRollCount(2)
					.AddChild(30, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Metal4Ore, StackSize = 1, RandomVariance = 3
						})
					).AddChild(30, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 3
					})
				))
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(1, 80f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoughDiamond, StackSize = 1
				})
			)
		);
		
		// quarry_guaranteed
		calculator.AddLootConfig(ELootConfig.RockQuarry_mastery_guaranteed, 
			new LootTreeNode().SetRollAll()
				.AddChild(15, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Flint, StackSize = 2, RandomVariance = 3
					})
				).AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(15, 0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 3
				})
			)
		);
		
		// limeclay_config
		calculator.AddLootConfig(ELootConfig.Limeclay_config, 
			new LootTreeNode().SetRollAll()
				.AddChild(15, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.LimeStone, StackSize = 3, RandomVariance = 10
					})
				).AddChild(15, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Clay, StackSize = 1, RandomVariance = 3
				})
			).AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			)
		);
		
		// clay_guaranteed
		calculator.AddLootConfig(ELootConfig.Clay_guaranteed, 
			new LootTreeNode().SetRollAll()
				.AddChild(15, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Clay, StackSize = 3, RandomVariance = 10
					})
				)
			.AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			)
		);
		
		// rockquarry_mastery_guaranteed
		calculator.AddLootConfig(ELootConfig.RockQuarry_mastery_guaranteed_2, 
			new LootTreeNode().SetRollAll()
				.AddChild(30, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Coal, StackSize = 2, RandomVariance = 5
					})
				).AddChildWithFailChance(15, 0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 3
				})
			).AddChildWithFailChance(1, 20f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			).AddChildWithFailChance(1, 80f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DiamondDust, StackSize = 1
				})
			)
		);
		
		// Rock_Red_Common_Loot
		calculator.AddLootConfig(ELootConfig.RedRock, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Ruby, StackSize = 1
				})
			)
		);
		
		// Rock_Green_Common_Loot
		calculator.AddLootConfig(ELootConfig.TealRock, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 1
				})
			)
		);
		
		// Plant_Ownrought_LootConfig
		calculator.AddLootConfig(ELootConfig.Plant_Ownrought_LootConfig, new LootTreeNode()
			.SetRollAll()
			.AddChild(30, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Owrong, StackSize = 1
				})
			).AddChildWithFailChance(30, 2f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.OwrongSeeds, StackSize = 2, RandomVariance = 1
			})
		));
		
		// AnimalLootConfig_Cow1
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow1, new LootTreeNode()
			.SetRollCount(2)
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 1
				})
			).AddChild(1f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 1, RandomVariance = 3
				})
			)
		)
		.AddChild(0.5f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalTendon, StackSize = 1
				})
			)
		)
		.AddChild(0.02f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.JalvavoMask, StackSize = 1
			})
		));
		
		// AnimalLootConfig_Cow_Good1
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_Good1, new LootTreeNode()
			.SetRollCount(2)
			.AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 1, RandomVariance = 1
				})
			).AddChild(1f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 2, RandomVariance = 3
				})
			)
		)
		.AddChild(1f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalTendon, StackSize = 1
				})
			)
		)
		.AddChild(0.02f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ForrestJalvavoMask, StackSize = 1
			})
		));
		
		// AnimalLootConfig_Cow_Legendary
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_Legendary, new LootTreeNode()
			.SetRollCount(3)
			.RollWithReplacement()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 2
				})
			).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalFat, StackSize = 5
				})
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalFat, StackSize = 10
				})
			)
		).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 5
				})
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 10
				})
			)
		).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Ruby, StackSize = 1
				})
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 5
				})
			)
		));
		
		// AnimalLootConfig_Cow_Mastery
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_Mastery, new LootTreeNode()
			.SetRollCount(3)
			.RollWithReplacement()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 2
				})
			).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalFat, StackSize = 2
				})
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalFat, StackSize = 1
				})
			)
		).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 4
				})
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 7
				})
			)
		).AddChild(1, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
			).AddChild(0.3, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 5
				})
			)
		));
		
		// TokarLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(0.5f, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalTendon, StackSize = 1
					})
				)
			)
			.AddChild(0.08, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.PoisonSac, StackSize = 1
					})
				)
			)
			.AddChild(0.04f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TokarMask, StackSize = 1
				})
			)
		);
		
		// BabyTokarLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_Baby_NotConsumable, new LootTreeNode()
			.SetRollAll()
			.AddChild(30, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 1
				})
			)
			.AddChild(30, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.AnimalFat, StackSize = 5, RandomVariance = 5
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Amber, StackSize = 5, RandomVariance = 10
			})
		));
		
		// AnimalLootConfig_Goat1
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Goat1, new LootTreeNode()
			.SetRollCount(2)
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RawSteak, StackSize = 1
				})
			).AddChild(1.5f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalFat, StackSize = 3, RandomVariance = 5
				})
			)
		).AddChild(1.5f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Leather, StackSize = 1, RandomVariance = 5
				})
			)
		)
		.AddChildWithFailChance(1, 200f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.BorMask, StackSize = 1
			})
		));
		
		// RockBoulderLootConfig
		calculator.AddLootConfig(ELootConfig.RockBoulder, 
			new LootTreeNode().AddChild(0.2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.IronOre, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Stone, StackSize = 1
			})
		).AddChild(0.05, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Metal2Ore, StackSize = 1
			})
		).AddChild(0.5f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Coal, StackSize = 1
			})
		)
		);
		
		// RockBoulder_old
		calculator.AddLootConfig(ELootConfig.RockBoulder_old, 
			new LootTreeNode().AddChild(0.2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.IronOre, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Stone, StackSize = 1
			})
		).AddChild(0.05, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Metal3Ore, StackSize = 1
			})
		)
		);
		
		// RockBoulder_2_old
		calculator.AddLootConfig(ELootConfig.RockBoulder_2_old, 
			new LootTreeNode().AddChild(0.2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.IronOre, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Stone, StackSize = 1
			})
		).AddChild(0.05, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Metal4Ore, StackSize = 1
			})
		)
		);
		
		// Plant_Pitcher_LootConfig
		calculator.AddLootConfig(ELootConfig.Plant_Pitcher_LootConfig, new LootTreeNode()
			.SetRollAll()
			.AddChild(30, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.CrudeCoolant, StackSize = 1, RandomVariance = 2
				}))
			.AddChildWithFailChance(30, 2f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.PitcherPlantSeeds, StackSize = 2, RandomVariance = 1
			})
		));
		
		// Plant_Succulent_LootConfig
		calculator.AddLootConfig(ELootConfig.Plant_Succulent_LootConfig, new LootTreeNode()
			.SetRollAll()
			.AddChild(30, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Sunscreen, StackSize = 1, RandomVariance = 2
				}))
			.AddChildWithFailChance(30, 2f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SucculentSeeds, StackSize = 2, RandomVariance = 1
			})
		));
		
		// OilDrill
		calculator.AddLootConfig(ELootConfig.OilDrill, new LootTreeNode()
			.AddChild(0.2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Gasoline, StackSize = 1
				})
			)
		);
		
		// OilDrill_LandClaim
		calculator.AddLootConfig(ELootConfig.OilDrill_LandClaim, 
			new LootTreeNode().AddChild(1, new LootTreeNode().SetRollCount(2)
				.AddChild(0.2, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.IronOre, StackSize = 1, RandomVariance = 9
					})
				).AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Stone, StackSize = 1, RandomVariance = 9
				})
			).AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Coal, StackSize = 1, RandomVariance = 9
				})
			).AddChild(0.08, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Metal2Ore, StackSize = 1, RandomVariance = 9
				})
			).AddChild(0.08, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Metal3Ore, StackSize = 1, RandomVariance = 9
				})
			).AddChild(0.08, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Metal4Ore, StackSize = 1, RandomVariance = 9
				})
			).AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Amber, StackSize = 2, RandomVariance = 5
				})
			)
		).AddChildWithFailChance(1, 40f, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.RoughDiamond, StackSize = 1
			})
		)
		.SetRollAll()
		);
		
		// Roach BaseBumper
		calculator.AddLootConfig(ELootConfig.Roach_Base_Bumper, new LootTreeNode()
			.SetRollAll()
			.AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachTripleDoors, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekSide, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserSide, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachTripleDoors, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekSide, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserSide, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachFrontSeat, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekFront, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserFront, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachSkullBar, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekBumper, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserBumper, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachRoofLights, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekRoof, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserRoof, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Roach44GalArmor, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.SharkWeekBack, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.ChaserBack, StackSize = 1
			})
		))
		);
		
		// Goat Base Bumper
		calculator.AddLootConfig(ELootConfig.Goat_Base_Bumper, new LootTreeNode()
			.SetRollAll()
			.AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatCowlingFront, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.GoatJudgeFront, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.GoatStasherFront, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatRacerBackpanel, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.GoatJudgeBack, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.GoatStasherBack, StackSize = 1
			})
		))
		);
		
		// Kanga Base Bumper
		calculator.AddLootConfig(ELootConfig.Kanga_Base_Bumper, new LootTreeNode()
			.SetRollAll()
			.AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaCrowFrontPanel, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.KangaEarwigFrontPanel, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.KangaRaiderFrontPanel, StackSize = 1
			})
		)).AddChildWithFailChance(1, 2f, new LootTreeNode()
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaCrowRearPanel, StackSize = 1
				})
			).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.KangaEarwigRearPanel, StackSize = 1
			})
		).AddChild(1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.KangaRaiderRearPanel, StackSize = 1
			})
		))
		);
		
		// PaintStripes
		LootTreeNode lootTreeNodePaints = new LootTreeNode()
			.AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint001, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.Paint002, StackSize = 1
			})
		).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint003, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint004, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint005, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint006, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint007, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint008, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint009, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint010, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint011, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint012, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint013, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint014, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint015, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint016, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint017, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint018, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint019, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint020, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint021, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint022, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint023, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint024, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint025, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint026, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint027, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint028, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint029, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint030, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint031, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint032, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint033, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint034, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint035, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint036, StackSize = 1
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Paint037, StackSize = 1
				})
			);

		// PaintMasks
		LootTreeNode lootTreeNodeMasks = new LootTreeNode()
			.AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Roach1986PaintMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
			.SetLootResult(new ItemGeneratorStatic
			{
				ItemId = EItemCode.RoachDefaultPaintMask, StackSize = 2
			})
		).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachDigiCamoMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachDoubleStripeMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachEyesMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachGraffMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatFlamesMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatSideStripeMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatSkullMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatCamoMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatFlatMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatTwinStripesMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatMazeMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaAngelicaMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaGrade80Mask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaRockettoMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaEvaMask, StackSize = 2
				})
			).AddChild(0.1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaZebraTechMask, StackSize = 2
				}));
		
		// TokarParrotLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable_Parrot, new LootTreeNode()
			.SetRollCount(2)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.AnimalTendon, StackSize = 2
				})
			)
			.AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Feather1, StackSize = 1
				})
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TokarParrotMask, StackSize = 1
				})
			)
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TokarAcid, StackSize = 1
				})
			).AddChild(0.05f, lootTreeNodeMasks)
			.AddChild(0.01f, lootTreeNodePaints)
		);
		
		// TokarParrotBlueLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable_BlueParrot, new LootTreeNode()
			.SetRollCount(2)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalTendon, StackSize = 1
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Feather2, StackSize = 1
				})
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TokarBlueMask, StackSize = 1
				})
			)
			.AddChild(1, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TokarAcid, StackSize = 1
				})
			).AddChild(0.05f, lootTreeNodeMasks)
		);
		
		// YetiLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Yeti, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.ArcticPelt, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.ArcticPelt, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalFat, StackSize = 2
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.YetiMask, StackSize = 1
				})
			).AddChild(0.05f, lootTreeNodeMasks)
		);
		
		// YetiForrestLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_YetiForrest, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.SasquachPelt, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.SasquachPelt, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalFat, StackSize = 2
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.YetiForrestMask, StackSize = 1
				})
			).AddChild(0.05f, lootTreeNodeMasks)
		);
		
		// NomadJalvavoLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable_Nomads, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.ArcticPelt, StackSize = 1
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.FrozenRawSteak, StackSize = 1
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.JalvavoArcticMask, StackSize = 1
				})
			).AddChild(0.01f, lootTreeNodeMasks)
			.AddChild(0.01f, lootTreeNodePaints)
		);
		
		// ForrestNomadJalvavoLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable_NomadsForrest, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalTendon, StackSize = 1
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.ForrestJalvavoMask, StackSize = 1
				})
			).AddChild(0.01f, lootTreeNodeMasks)
			.AddChild(0.01f, lootTreeNodePaints)
		);
		
		// NomadJalvavoWolfLootConfig
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_NotConsumable_NomadsWolf, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalTendon, StackSize = 1
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.JalvavoWolfMask, StackSize = 1
				})
			).AddChild(0.01f, lootTreeNodeMasks)
			.AddChild(0.01f, lootTreeNodePaints)
		);
		
		// Bor Rad Loot
		calculator.AddLootConfig(ELootConfig.AnimalLootConfig_Cow_Bor_Centrifuge, new LootTreeNode()
			.SetRollCount(1)
			.AddChild(1, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 3
					})
				).AddChild(0.3, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.Leather, StackSize = 8
					})
				)
			)
			.AddChild(0.5f, new LootTreeNode()
				.AddChild(1, new LootTreeNode()
					.SetLootResult(new ItemGeneratorStatic
					{
						ItemId = EItemCode.AnimalTendon, StackSize = 1
					})
				)
			)
			.AddChild(0.02f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.BorRadMask, StackSize = 1
				})
			).AddChild(0.01f, lootTreeNodeMasks)
			.AddChild(0.01f, lootTreeNodePaints)
		);

		// DirectorMineLootConfig
		calculator.AddLootConfig(ELootConfig.RockQuarry_Director, new LootTreeNode()
			.AddChild(1, lootTreeNodePaints)
			.AddChild(0.1f, lootTreeNodeMasks)
			.SetRollCount(1)
			.AddChild(0.18, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DetonatorCap, StackSize = 1
				})
			)
			.AddChild(2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Arrow, StackSize = 1, RandomVariance = 5
				})
			)
			.AddChild(2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.ShotgunShell, StackSize = 1, RandomVariance = 7
				})
			)
			.AddChild(2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Bullet, StackSize = 1, RandomVariance = 4
				})
			)
			.AddChild(2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.PistolBullet, StackSize = 1, RandomVariance = 8
				})
			)
			.AddChild(2, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.ARBullet, StackSize = 1, RandomVariance = 15
				})
			)
			.AddChild(0.2f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.Dynamite, StackSize = 1, RandomVariance = 4
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DriftLargeWheel, StackSize = 1
				})
			)
			.AddChild(0.4f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatWheelNipples, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.LargeTractorWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.SmallCartWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TorettoWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.ManglerWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaKnobblerWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaPaddlinWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaSawWheel, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaDamagedEngine, StackSize = 1
				})
			)
			.AddChild(0.015f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaStandardEngine, StackSize = 1
				})
			)
			.AddChild(0.01f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaPowerfulEngine, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaOffroadGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.25f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatStockGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachStockGearbox, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.WeakEngine, StackSize = 1
				})
			)
			.AddChild(0.015f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.MediumEngine, StackSize = 1
				})
			)
			.AddChild(0.01f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.PowerfullEngine, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DamagedEngine, StackSize = 1
				})
			)
			.AddChild(0.050f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatWeakEngine, StackSize = 1
				})
			)
			.AddChild(0.050f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatMediumEngine, StackSize = 1
				})
			)
			.AddChild(0.045f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatPowerfullEngine, StackSize = 1
				})
			)
			.AddChild(0.050f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatDamagedEngine, StackSize = 1
				})
			)
		);
		
		// DirectorMineLootConfig
		calculator.AddLootConfig(ELootConfig.RockQuarry_Director_Mine, new LootTreeNode()
			.AddChild(1, lootTreeNodePaints)
			.AddChild(0.1f, lootTreeNodeMasks)
			.SetRollCount(1)
			.AddChild(0.4f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatWheelNipples, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.ManglerWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.25f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatStockGearbox, StackSize = 1
				})
			)
			.AddChild(0.05f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatWeakEngine, StackSize = 1
				})
			)
			.AddChild(0.05f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatMediumEngine, StackSize = 1
				})
			)
			.AddChild(0.045f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatPowerfullEngine, StackSize = 1
				})
			)
			.AddChild(0.05f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.GoatDamagedEngine, StackSize = 1
				})
			)
		);
		
		// DirectorMineLootConfig
		calculator.AddLootConfig(ELootConfig.RockQuarry_Director_Mine_2, new LootTreeNode()
			.AddChild(1, lootTreeNodePaints)
			.AddChild(0.1f, lootTreeNodeMasks)
			.SetRollCount(1)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DriftLargeWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.LargeTractorWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.SmallCartWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.TorettoWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.RoachStockGearbox, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.WeakEngine, StackSize = 1
				})
			)
			.AddChild(0.015f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.MediumEngine, StackSize = 1
				})
			)
			.AddChild(0.01f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.PowerfullEngine, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.DamagedEngine, StackSize = 1
				})
			)
		);
		
		// DirectorMineLootConfig
		calculator.AddLootConfig(ELootConfig.RockQuarry_Director_Mine_3, new LootTreeNode()
			.AddChild(1, lootTreeNodePaints)
			.AddChild(0.1f, lootTreeNodeMasks)
			.SetRollCount(1)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaKnobblerWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaPaddlinWheel, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaSawWheel, StackSize = 1
				})
			)
			.AddChild(0.015f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaDamagedEngine, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaStandardEngine, StackSize = 1
				})
			)
			.AddChild(0.025f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaPowerfulEngine, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaRoadGearbox, StackSize = 1
				})
			)
			.AddChild(0.1f, new LootTreeNode()
				.SetLootResult(new ItemGeneratorStatic
				{
					ItemId = EItemCode.KangaOffroadGearbox, StackSize = 1
				})
			)
		);
		
		// MedusaVineLootConfig
		calculator.AddLootConfig(ELootConfig.MedusaVine,
			new LootTreeNode().SetRollAll()
				.AddChild(1, new LootTreeNode()
					.AddChild(1, new LootTreeNode()
						.SetLootResult(new ItemGeneratorStatic
						{
							ItemId = EItemCode.Wood, StackSize = 2, RandomVariance = 4
						})
					)
				)
		);
	}
}
