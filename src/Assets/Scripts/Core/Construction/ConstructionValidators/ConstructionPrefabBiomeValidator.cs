/*
 * Decides whether a construction may stand at its current position by comparing biome data sampled
 * at its horizontal position against a configured list of allowed biome presets. AddAttachment
 * stores the attachment's biome restriction and IsValid reads it, so AddAttachment must run before
 * the first validation.
 */
using UnityEngine;

public class ConstructionPrefabBiomeValidator : ConstructionPrefabValidatorBase
{
    private BiomeRestrictionConfiguration _biomeRestrictionConfiguration;

    public override bool IsValid()
    {
        return CheckBiome();
    }

    private bool CheckBiome()
    {
        // An unset or empty preset list means there is no restriction, so placement passes.
        if (_biomeRestrictionConfiguration.Biomes == null || _biomeRestrictionConfiguration.Biomes.Count == 0)
        {
            return true;
        }
        var valid = false;
        var b = new BiomeCellData();
        BiomeManager.SceneInstance.FillGenerateBiomeData(transform.position.xz(),
            b);
        // A position with no sampled biome data also passes.
        if (b.IsEmpty)
        {
            return true;
        }
        for (int i = 0; i < _biomeRestrictionConfiguration.Biomes.Count; i++)
        {
            EBiomePreset preset = _biomeRestrictionConfiguration.Biomes[i];

            for (int j = 0; j < b.Biome.Length; j++)
            {
                byte bb = b.Biome[j];

                // Only biomes weighted at least 0.5 count, so a matching preset with weight 0.4 is
                // skipped. The break leaves only the inner loop, so later presets are still
                // scanned, but once valid is true it stays true.
                if (b.Weights[j] < 0.5f)
                {
                    continue;
                }

                if ((byte) preset == bb)
                {
                    valid = true;
                    break;
                }
            }
        }

        DebugHelper.Dump(string.Format("Biome validation returned {0}", valid), 325, DebugLoggingLevel.High);
        return valid;
    }

    public override void AddAttachment(IConstructionAttachment attachment)
    {
       _biomeRestrictionConfiguration = attachment.GetValidationConfiguration().BiomeRestrictionConfiguration; 
    }
}
