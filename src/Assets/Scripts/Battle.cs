/*
 * Runs one fight between a list of attacking corps and a list of defending corps, and holds the
 * particle emitters that show it on the map. Corps enter and leave through LetJoinAsAttacker,
 * LetJoinAsDefender and LetLeave, which keep the side lists and each corps' InBattles list in
 * step. Each DoAction call lets the sender's organised divisions strike random organised divisions
 * on the other side, lowering their Organisation. When DestroyNeeded reports that the battle can
 * no longer go on, DestroySelf detaches every corps, tears down the emitters and removes the
 * battle from MilitaryController.Instance.Battles. GetXMLElement and ParseFromXML save and restore
 * both sides by corps UID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml;

public class Battle : MonoBehaviour, XMLManageable
{
    public List<Corps> Attackers;
    public List<Corps> Defenders;
    /// <summary>
    /// Filled only by CreateParticleEmitters and emptied by DestroySelf.
    /// </summary>
    public List<BattleParticles> Emitters;

    void Awake()
    {
        // Creating the lists here means later joins and parsing find them already allocated.
        Attackers = new List<Corps>();
        Defenders = new List<Corps>();
        Emitters = new List<BattleParticles>();
    }

    /// <summary>
    /// Creates one emitter for each side, using only the first corps of each side to find the
    /// provinces. Nothing happens unless both sides have at least one corps.
    /// </summary>
    public void CreateParticleEmitters()
    {
        if (Attackers.Count > 0 && Defenders.Count > 0)
        {
            // A corps is parented to the province it stands in, so the parent transform gives the
            // province.
            Province attackerProvince = Attackers[0].transform.parent.GetComponent<Province>();
            Province defenderProvince = Defenders[0].transform.parent.GetComponent<Province>();

            GameObject prefabAttacker = null;
            GameObject prefabDefender = null;

            // A water province gets the water variant of the prefab and a land province gets the
            // land variant, chosen separately for each side.
            if (!attackerProvince.Terrain.Water)
            {
                prefabAttacker = MilitaryController.Instance.PrefabBattleParticles;
            }
            else
            {
                prefabAttacker = MilitaryController.Instance.PrefabBattleParticlesWater;
            }
            if (!defenderProvince.Terrain.Water)
            {
                prefabDefender = MilitaryController.Instance.PrefabBattleParticles;
            }
            else
            {
                prefabDefender = MilitaryController.Instance.PrefabBattleParticlesWater;
            }

            GameObject emitterAttackers = Instantiate(prefabAttacker);
            emitterAttackers.transform.SetParent(attackerProvince.transform);
            emitterAttackers.transform.localPosition = new Vector3(0, 0, 0);
            // Only the attacker's emitter gets a Target, and BattleParticles shows its arrow only
            // when Target is set, so a single arrow points from the attacker to the defender.
            emitterAttackers.GetComponent<BattleParticles>().Target = defenderProvince;

            GameObject emitterDefenders = Instantiate(prefabDefender);
            emitterDefenders.transform.SetParent(defenderProvince.transform);
            emitterDefenders.transform.localPosition = new Vector3(0, 0, 0);

            Emitters.Add(emitterAttackers.GetComponent<BattleParticles>());
            Emitters.Add(emitterDefenders.GetComponent<BattleParticles>());
        }
    }

    /// <summary>
    /// Removes the corps from whichever side holds it and removes this battle from the corps'
    /// InBattles. A corps that is not in the battle is left unchanged.
    /// </summary>
    public void LetLeave(Corps corps)
    {
        if (Attackers.Contains(corps))
        {
            Attackers.Remove(corps);
        }
        if (Defenders.Contains(corps))
        {
            Defenders.Remove(corps);
        }
        if (corps.InBattles.Contains(this))
        {
            corps.InBattles.Remove(this);
        }
    }

    /// <summary>
    /// Nothing checks for duplicates, so joining twice lists the corps twice on this side.
    /// </summary>
    public void LetJoinAsAttacker(Corps corps)
    {
        Attackers.Add(corps);
        corps.InBattles.Add(this);
    }

    public void LetJoinAsDefender(Corps corps)
    {
        Defenders.Add(corps);
        corps.InBattles.Add(this);
    }

    /// <summary>
    /// Whether the sender is an attacker or a defender decides which side it strikes. A sender that
    /// is on neither side finds no target, so the call does nothing.
    /// </summary>
    public void DoAction(Corps sender)
    {
        foreach (Division division in sender.Divisions)
        {
            // A division with no organisation neither attacks nor, through GetRandomAbleDivision,
            // gets picked as a target.
            if (division.Organisation > 0.0f)
            {
                Corps targetCorps = null;
                if (Attackers.Contains(sender))
                {
                    targetCorps = GetRandomAbleCorps(Defenders);
                }

                if (Defenders.Contains(sender))
                {
                    targetCorps = GetRandomAbleCorps(Attackers);
                }

                if (targetCorps != null)
                {
                    Division targetDivision = GetRandomAbleDivision(targetCorps);
                    if (targetDivision != null)
                    {
                        // Damage varies randomly by up to 25% either way. Hard targets take
                        // HardAttack and all others take SoftAttack.
                        var randomFactor = UnityEngine.Random.Range(0.75f, 1.25f);
                        float attackDamage = 0.0f;
                        if (targetDivision.HardTarget)
                        {
                            attackDamage = division.HardAttack * randomFactor;
                        }
                        else
                        {
                            attackDamage = division.SoftAttack * randomFactor;
                        }

                        // A zero attack is raised to 0.1 so that minimalDamage is never zero.
                        if (attackDamage == 0.0f)
                        {
                            attackDamage = 0.1f;
                        }
                        // The floor is 10% of the randomised attack, taken before research and
                        // defence apply. For example, a SoftAttack of 10 with a factor of 1.0
                        // gives a floor of 1.
                        float minimalDamage = attackDamage * 0.1f;

                        attackDamage *= division.OwnedBy.Research.OffensiveFactor;
                        // Attacking targets subtract Defense and defending targets subtract
                        // StaticDefense.
                        if (Attackers.Contains(targetCorps)) attackDamage -= targetDivision.Defense;
                        if (Defenders.Contains(targetCorps)) attackDamage -= targetDivision.StaticDefense;

                        // For positive damage, a DefensiveFactor of 1.2 gives a multiplier of 0.8.
                        // Negative damage is multiplied by the factor instead, which pushes it
                        // further below zero.
                        if (attackDamage > 0.0f)
                        {
                            attackDamage *= (1.0f - (targetDivision.OwnedBy.Research.DefensiveFactor - 1.0f));
                        }
                        else
                        {
                            attackDamage *= targetDivision.OwnedBy.Research.DefensiveFactor;
                        }

                        // Damage under the floor never stays there. A value from 0 up to the floor
                        // becomes the floor. A negative value decays the floor instead: a floor of
                        // 1 at -20 gives 1 × 0.985^20 ≈ 0.74.
                        if (attackDamage < minimalDamage)
                        {
                            if (attackDamage >= 0.0f)
                            {
                                attackDamage = minimalDamage;
                            }
                            else
                            {
                                attackDamage = minimalDamage * Mathf.Pow(0.985f, Mathf.Abs(attackDamage));
                            }
                        }

                        // Supply ratios are clamped to 0..1 and scale the damage. The oil ratio
                        // applies only to divisions that use oil.
                        attackDamage *= Mathf.Clamp01(sender.OwnedBy.Industry.GetRealSuppliesRatio());
                        if (division.UsesOil) attackDamage *= Mathf.Clamp01(sender.OwnedBy.Industry.GetRealSuppliesOilRatio());

                        if (Defenders.Contains(targetCorps))
                        {
                            // Only defenders get these modifiers. Each fortress level multiplies
                            // the damage by 0.66, so level 2 gives about 0.44. A terrain bonus of
                            // 1.2 gives a multiplier of 0.8. Striking land from water gives 0.1.
                            // Each attacking direction beyond the first adds a compounding 25%, so
                            // 3 directions give about 1.56.
                            attackDamage *= Mathf.Pow(0.66f, targetDivision.transform.parent.GetComponent<Corps>().GetPlace().EnhancementFortress.Level);
                            Province pro = targetCorps.GetPlace();
                            if (pro.Terrain.Forest) attackDamage *= (1.0f + (1.0f - targetDivision.BonusDefForest));
                            if (pro.Terrain.Desert) attackDamage *= (1.0f + (1.0f - targetDivision.BonusDefDesert));
                            if (pro.Terrain.Mountains) attackDamage *= (1.0f + (1.0f - targetDivision.BonusDefMountains));
                            if (pro.Terrain.Plane) attackDamage *= (1.0f + (1.0f - targetDivision.BonusDefPlane));
                            if (!pro.Terrain.Water && sender.GetPlace().Terrain.Water) attackDamage *= 0.1f;
                            attackDamage *= Mathf.Pow(1.25f, targetCorps.CountAttackingDirections() - 1);
                        }

                        // With no general supplies, or no oil for an oil-using division, the
                        // strike deals nothing.
                        if (sender.OwnedBy.Industry.GetRealSuppliesRatio() == 0.0f) { attackDamage = 0.0f; }
                        if (division.UsesOil && sender.OwnedBy.Industry.GetRealSuppliesOilRatio() == 0.0f) { attackDamage = 0.0f; }

                        targetDivision.Organisation -= attackDamage;

                        // Organisation never goes below zero. This keeps the > 0 checks the only
                        // test for whether a division can still act.
                        if (targetDivision.Organisation < 0.0f) targetDivision.Organisation = 0.0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when a side is empty, when any listed corps is a destroyed Unity object (it
    /// compares equal to null), or when any attacker and defender pair no longer stand in
    /// neighbouring provinces.
    /// </summary>
    public bool DestroyNeeded()
    {
        if (Attackers.Count == 0 || Defenders.Count == 0) return true;

        foreach(Corps corps in Attackers)
        {
            if (corps == null) return true;
        }

        foreach (Corps corps in Defenders)
        {
            if (corps == null) return true;
        }

        foreach (Corps defender in Defenders)
        {
            foreach (Corps attacker in Attackers)
            {
                if (!defender.GetPlace().Neighbours.Contains(attacker.GetPlace())) return true;
            }
        }

        return false;
    }

    public void DestroySelf()
    {
        // The loops run over copies because LetLeave removes entries from the lists being walked.
        foreach (Corps defender in new List<Corps>(Defenders))
        {
            LetLeave(defender);
        }
        foreach (Corps attacker in new List<Corps>(Attackers))
        {
            LetLeave(attacker);
        }

        Defenders.Clear();
        Attackers.Clear();

        // Each emitter has its light and particles switched off and its sub-emitters disabled
        // before its GameObject is destroyed. Switching the light off also lets the province's
        // layer go back to Default.
        foreach (BattleParticles bp in Emitters)
        {
            bp.SetLightActive(false);
            bp.SetPSActive(false);

            ParticleSystem.SubEmittersModule subMod = bp.GetComponent<ParticleSystem>().subEmitters;
            subMod.enabled = false;

            Destroy(bp.gameObject);
        }
        Emitters.Clear();

        // The battle is removed from the controller's list before its own GameObject is destroyed.
        MilitaryController.Instance.Battles.Remove(this);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Picks uniformly among the corps whose GetOrg() is above zero. Returns null when there are
    /// none.
    /// </summary>
    private Corps GetRandomAbleCorps(List<Corps> corpsList)
    {
        List<Corps> able = new List<Corps>();
        foreach(Corps corps in corpsList)
        {
            if (corps.GetOrg() > 0) able.Add(corps);
        }

        if (able.Count > 0)
        {
            return able[UnityEngine.Random.Range(0, able.Count)];
        }
        return null;
    }
    /// <summary>
    /// Picks uniformly among the divisions with Organisation above zero. Returns null when there
    /// are none.
    /// </summary>
    private Division GetRandomAbleDivision(Corps corps)
    {
        List<Division> able = new List<Division>();
        foreach (Division division in corps.Divisions)
        {
            if (division.Organisation > 0) able.Add(division);
        }

        if (able.Count > 0)
        {
            return able[UnityEngine.Random.Range(0, able.Count)];
        }
        return null;
    }

    /// <summary>
    /// Produces a battle element that holds an attackingCorps element and a defendingCorps element,
    /// each listing one corps element with a uid attribute per member.
    /// </summary>
    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement battleElement = document.CreateElement("battle");

        XmlElement attackers = document.CreateElement("attackingCorps");
        battleElement.AppendChild(attackers);
        foreach(Corps corps in Attackers)
        {
            XmlElement corpsElement = document.CreateElement("corps");
            corpsElement.SetAttribute("uid", corps.GetComponent<UIDContainer>().UID);
            attackers.AppendChild(corpsElement);
        }

        XmlElement defenders = document.CreateElement("defendingCorps");
        battleElement.AppendChild(defenders);
        foreach (Corps corps in Defenders)
        {
            XmlElement corpsElement = document.CreateElement("corps");
            corpsElement.SetAttribute("uid", corps.GetComponent<UIDContainer>().UID);
            defenders.AppendChild(corpsElement);
        }

        return battleElement;
    }

    /// <summary>
    /// Needs both child elements to be present. Each uid goes through WorldController.GetCorpsByUID
    /// and joins through the LetJoin methods, so the corps' InBattles lists are restored too. No
    /// emitters are created here.
    /// </summary>
    public void ParseFromXML(XmlElement element)
    {
        foreach(XmlElement corpsElem in element.GetElementsByTagName("attackingCorps")[0].ChildNodes)
        {
            LetJoinAsAttacker(WorldController.Instance.GetCorpsByUID(corpsElem.GetAttribute("uid")));
        }
        foreach (XmlElement corpsElem in element.GetElementsByTagName("defendingCorps")[0].ChildNodes)
        {
            LetJoinAsDefender(WorldController.Instance.GetCorpsByUID(corpsElem.GetAttribute("uid")));
        }
    }
}
