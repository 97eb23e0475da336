using Common.Managers;
using Common.Model;
using UnityEngine;

/*
 * This.version = 3
 * This.social  = {
 *   'level' : {
 *       'pre' : {
 *           'unlocked' : 3
 *       },
 *       'unlocked' : 5
 *   },
 *   'energy' : {
 *       'hc' : {
 *           'reward' : 5
 *       }
 *   },
 *   'ask' : {
 *       'lives' : {
 *           'cooldown' : 30,
 *           'text' : {
 *               'count' : 5
 *           }
 *       }
 *   },
 *   'active.time'    : 10,
 *   'inactive.time'  : 15,
 *   'edit.profile'   : {
 *       'price' : 100
 *   },
 *   'community' : {
 *       'max': {
 *           'members' : 50
 *       }
 *   }
 * };
 * */
public class SocialModel : ModelModule
{
    /// <summary>
    /// Several getter defaults differ from the sample config above, e.g. ask lives cooldown 5 here
    /// versus 30 there.
    /// </summary>
    private string keyLevelPreUnlocked => "social.level.pre.unlocked";
    private string keyLevelUnlocked => "social.level.unlocked";
    private string keyEnergyHcReward => "social.energy.hc.reward";
    private string keyAskLivesCooldown => "social.ask.lives.cooldown";
    private string keyActiveTime => "social.active.time";
    private string keyInactiveTime => "social.inactive.time";
    private string keyEditProfilePrice => "social.edit.profile.price";
    private string keyCommunityMaxMembers => "social.community.max.members";
    private string keyAskLivesTextCount => "social.ask.lives.text.count";
    
    public int levelPreUnlocked
    {
        // The social feature's level gates; FakeSocialButton shows levelUnlocked in its locked
        // message.
        get { return settings.GetInt(keyLevelPreUnlocked, 3); }
    }

    public int levelUnlocked
    {
        get { return settings.GetInt(keyLevelUnlocked, 5); }
    }

    public int energyHcReward
    {
        get { return settings.GetInt(keyEnergyHcReward, 5); }
    }

    public int askLivesCooldown
    {
        get { return settings.GetInt(keyAskLivesCooldown, 5); }
    }

    public int activeTime
    {
        get { return settings.GetInt(keyActiveTime, 5); }
    }

    public int inactiveTime
    {
        get { return settings.GetInt(keyInactiveTime, 10); }
    }

    public int editProfilePrice
    {
        get { return settings.GetInt(keyEditProfilePrice, 100); }
    }

    public int communityMaxMembers
    {
        get { return settings.GetInt(keyCommunityMaxMembers, 30); }
    }

    public int askLivesTextCount
    {
        get { return settings.GetInt(keyAskLivesTextCount, 3); }
    }

    public override void FillModelDescription(ModelDescription descriptions)
    {
        // These registered values mirror the getter fallbacks, so change both together.
        descriptions.AddDescription(keyLevelPreUnlocked, 3);
        descriptions.AddDescription(keyLevelUnlocked, 5);
        descriptions.AddDescription(keyEnergyHcReward, 5);
        descriptions.AddDescription(keyAskLivesCooldown, 5);
        descriptions.AddDescription(keyActiveTime, 5);
        descriptions.AddDescription(keyInactiveTime, 10);
        descriptions.AddDescription(keyEditProfilePrice, 100);
        descriptions.AddDescription(keyCommunityMaxMembers, 30);
        descriptions.AddDescription(keyAskLivesTextCount, 3);
    }

    public override void OnModelDownloaded()
    {
    }
}
