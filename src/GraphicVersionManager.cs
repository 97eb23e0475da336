/*
 * Maps an integer version to one of several graphics per element type, all assigned in the
 * inspector. The version is wrapped with modulo, so any count of versions can be cycled through.
 * Sprite lookups return the shared asset, while sandwich and shelf lookups instantiate a fresh
 * copy of the chosen prefab.
 */
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public class GraphicVersionManager : Manager
{
    public List<Sprite> stoneChipVersions;
    public List<Sprite> origami;
    public List<GameObject> sandwichVersions;
    public List<Sprite> lockBlockVersions;
    public List<Sprite> ingredientVersions;
    public List<GameObject> shelfVersion;
    public List<Sprite> generatorVersion;
    public List<SpriteList> lightbulbVersion;

    public override void Init()
    {

    }

    public Sprite GetStoneChipVersion(int version)
    {
        // Example: with 3 sprites, version 7 picks index 7 % 3 = 1. An empty list makes the modulo
        // throw DivideByZeroException.
        return stoneChipVersions[version % stoneChipVersions.Count];
    }

    public Sprite GetRandomOrigamiSprite()
    {
        return origami.GetRandomItem();
    }

    public GameObject GetSandwichVersion(int version)
    {
        // Each call creates a new scene object, and the caller must destroy it.
        return GameObject.Instantiate(sandwichVersions[version % sandwichVersions.Count]);
    }

    public Sprite GetLockBlockVersion(int version)
    {
        return lockBlockVersions[version % lockBlockVersions.Count];
    }

    public Sprite GetIngredientVersion(int version)
    {
        return ingredientVersions[version % ingredientVersions.Count];
    }

    public GameObject GetShelfVersion(int version)
    {
        return GameObject.Instantiate(shelfVersion[version % shelfVersion.Count]);
    }

    public Sprite GetGeneratorVersion(int version)
    {
        return generatorVersion[version % generatorVersion.Count];
    }

    public SpriteList GetLightbulbVersion(int version)
    {
        return lightbulbVersion[version % lightbulbVersion.Count];
    }
}
