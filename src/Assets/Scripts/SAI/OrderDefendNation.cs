/*
 * A targetless strategic order, allowed only while the nation has an active war, that each round
 * spreads its corps over defensive provinces and then attacks home provinces held by others.
 * Defensive targets are the nation's own held provinces next to provinces it owns but no longer
 * controls, or, when there are none, its held border provinces toward the other members of its
 * wars. TargetProvinces is shared state: it is refreshed before Attack, which reads it through
 * GetProvsToAttack.
 */
using UnityEngine;
using System.Collections.Generic;

public class OrderDefendNation : StrategicOrder
{

    /// <summary>
    /// Last computed defence set; GetProvsToAttack iterates it, so GetTargetProvinces has to fill
    /// it first.
    /// </summary>
    private HashSet<Province> TargetProvinces;

    public override string GetName()
    {
        return "保卫国家";
    }

    public override string GetDescription()
    {
        return "你的军队将重新占领你的敌人从你那里夺取的省份，然后保护你的国家边界.";
    }

    public override int GetPriority()
    {
        return 1;
    }

    public override bool NeedsTarget()
    {
        return false;
    }

    public override HashSet<Province> GetTargetProvinces()
    {
        TargetProvinces = GetProvsToDefend();
        return TargetProvinces;
    }


    /// <summary>
    /// While at war the base check decides and its error message passes through unchanged; outside
    /// war the call fails with this order's own message, whatever the base check said.
    /// </summary>
    public override bool CanBeGiven(StrategicManager givenTo, out string errorMsg, Nation target = null)
    {
        bool pBaseCheck = base.CanBeGiven(givenTo, out errorMsg, target);
        if (givenTo.ParentNation.Diplomacy.HasActive<ContractWar>())
        {
            if (pBaseCheck == true)
                return true;
            return false;
        }
        else
        {
            errorMsg = "你不能添加这个命令，因为你的国家不在战争中.";
            return false;
        }
    }

    /// <summary>
    /// Nothing happens without assigned corps; targets are recomputed every round before spreading,
    /// and Attack then works from that same set.
    /// </summary>
    public override void DoNextRound()
    {
        if (CorpsSet.Count > 0)
        {
            TargetProvinces = GetTargetProvinces();
            Manager.SpreadCorps(CorpsSet, TargetProvinces);
            Attack();
        }
    }

    private HashSet<Province> GetProvsToDefend()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        // Provinces the nation owns but someone else controls are occupied; their neighbours that
        // the nation both owns and controls become defence points.
        foreach (Province prov in WorldController.Instance.GetOwnedProvinces_Internal(GetNation()))
        {
            if (prov.ControlledBy != GetNation()) //Fremde Provinz?
            {
                foreach (Province neighbour in prov.Neighbours)
                {
                    if (neighbour.ControlledBy == GetNation() && neighbour.OwnedBy == GetNation()) //Nachbar von eigenem Land?
                    {
                        if (returnList == null)
                            returnList = new HashSet<Province>();
                        returnList.Add(neighbour);
                    }
                }
            }
        }
        // The fallback runs only when no occupation was found and a war is active; it gathers
        // every other member of each active war contract, with the set removing duplicates.
        if (returnList.Count == 0 && GetNation().Diplomacy.CountActiveContracts<ContractWar>() > 0)
        {
            HashSet<Nation> enemyList = new HashSet<Nation>();
            foreach (ContractWar war in GetNation().Diplomacy.GetActiveContracts<ContractWar>())
            {
                foreach (Nation enemy in war.Members)
                {
                    if (enemy != GetNation())
                    {
                        enemyList.Add(enemy);
                    }
                }
            }
            foreach (Nation enemy in enemyList)
            {
                foreach (Province prov in GetNation().GetComponent<AIMain>().GetControlledBorderProvincesTo(enemy, true))
                {
                    if (prov.OwnedBy == GetNation())
                        returnList.Add(prov);

                }
            }
        }
        return returnList;
    }


    /// <summary>
    /// From each target province where the nation has standing corps not in battle, picks
    /// neighbouring land it owns but does not control, which are the provinces to retake.
    /// </summary>
    private HashSet<Province> GetProvsToAttack()
    {
        HashSet<Province> returnList = new HashSet<Province>();
        foreach (Province targetProv in TargetProvinces)
        {
            if (targetProv.CountStandingCorpsNotInBattleOf(GetNation()) > 0)
            {
                foreach (Province neighbour in targetProv.Neighbours)
                {
                    if (neighbour.ControlledBy != GetNation() && !neighbour.Terrain.Water && neighbour.OwnedBy == GetNation())
                    {
                        returnList.Add(neighbour);
                    }
                }
            }
        }
        return returnList;
    }

    private void Attack()
    {
        HashSet<Province> targets = GetProvsToAttack();
        if (targets.Count > 0)
        {
            foreach (Province target in targets)
            {
                // Enemy strength is the summed organisation of every corps in the target that has
                // not surrendered.
                float enemyStrength = 0;
                foreach (Corps corps in target.GetCorpsArray())
                {
                    if (!corps.Surrendered)
                        enemyStrength += corps.GetOrg();
                }

                //Attack with land units
                float land = 0;
                float sea = 0;
                // Land strength counts free corps in neighbours the nation controls; sea strength
                // counts free corps in neighbouring water it does not control.
                foreach (Province neighbourProvince in target.Neighbours)
                {
                    if (neighbourProvince.ControlledBy == GetNation())
                    {
                        foreach (Corps corps in neighbourProvince.GetCorpsArray())
                        {
                            if (corps.OwnedBy == GetNation() && !corps.IsInBattle() && !corps.Surrendered)
                                land += corps.GetOrg();
                        }
                    }
                    else
                    {
                        if (neighbourProvince.Terrain.Water)
                        {
                            foreach (Corps corps in neighbourProvince.GetCorpsArray())
                            {
                                if (corps.OwnedBy == GetNation() && !corps.IsInBattle() && !corps.Surrendered)
                                    sea += corps.GetOrg();
                            }
                        }

                    }
                }
                // A land attack needs 1.2 times the enemy strength: against 50 enemy organisation,
                // 60 is enough.
                if (land >= (enemyStrength) * 1.2f)
                {
                    // temp starts at the whole counted strength and drops with each dispatched
                    // corps, so corps keep being sent until their organisation adds up to that
                    // total; corps already moving, in water or with no organisation are skipped.
                    float temp = land;
                    foreach (Province neighbourProvince in target.Neighbours)
                    {
                        if (neighbourProvince.ControlledBy == GetNation() && !neighbourProvince.Terrain.Water)
                        {
                            foreach (Corps corps in neighbourProvince.GetCorpsArray())
                            {
                                if (!corps.HasMoveOrder() && corps.OwnedBy == GetNation() && !corps.IsInBattle() && !corps.Surrendered && corps.GetOrg() > 0)
                                {
                                    MilitaryController.Instance.GiveOrderMove(corps, target);
                                    temp -= corps.GetOrg();
                                    if (temp <= 0)
                                        break;
                                }
                            }
                        }
                        if (temp <= 0)
                            break;
                    }
                }

                //Attack with sea units
                if (sea >= (enemyStrength) * 10 && target.IsBeach())
                {
                    float temp = sea;
                    foreach (Province neighbourProvince in target.Neighbours)
                    {
                        if (neighbourProvince.Terrain.Water && neighbourProvince.CountCorpsNotInBattleOf(GetNation()) > 0)
                        {
                            foreach (Corps corps in neighbourProvince.GetCorpsArray())
                            {
                                if (!corps.HasMoveOrder() && corps.OwnedBy == GetNation() && !corps.IsInBattle() && !corps.Surrendered && corps.GetOrg() > 0)
                                {
                                    MilitaryController.Instance.GiveOrderMove(corps, target);
                                    temp -= corps.GetOrg();
                                    if (temp <= 0)
                                        break;
                                }
                            }
                        }
                        if (temp <= 0)
                            break;
                    }
                }
            }

        }
    }
}
