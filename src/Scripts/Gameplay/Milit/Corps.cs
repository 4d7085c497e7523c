/*
 * Represents one army stack on the map: a Unity component that sits under the Province it stands
 * in and holds Division children and the battles it is fighting. Each round DoNextRound does one
 * of two things: it moves one step along a Pathfinder path toward the target set by MoveTo, or,
 * while in battle, it lets one of its battles act for it. Crossing between land and water rescales
 * every division's stats. CoAnimateMovement then slides the transform to the new parent province.
 * Retreat either picks a neighbour via GetProvinceForRetreat or deletes the corps, and the XML
 * methods save and rebuild it together with its divisions.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Xml;

public class Corps : MonoBehaviour, XMLManageable
{
    /// <summary>
    /// Set by Retreat whether or not a retreat target exists, and cleared by Move once the
    /// remaining path has at most one entry.
    /// </summary>
    public bool Surrendered = false;

    public List<Battle> InBattles;

    public List<Division> Divisions;

    public Nation OwnedBy;

    /// <summary>
    /// Province the corps stood in at the start of the latest DoNextRound, before it moved;
    /// CoAnimateMovement reads its scale level and fog.
    /// </summary>
    public Province OldPlace;

    public ArmySymbol ArmySymbol;

    public Sprite DeathSymbol;
    public Sprite SurrenderSymbol;

    bool selected = false;

    /// <summary>
    /// True when MoveTarget changed and PathToGo must be recomputed by the next Move call.
    /// </summary>
    bool DirtyPath = false;

    Province MoveTarget;

    Transform TranslateTo;

    /// <summary>
    /// Path from Pathfinder whose first entry is the current province; Move drops that entry after
    /// each step so the invariant holds.
    /// </summary>
    List<Province> PathToGo;

    public bool WorldIsDirty
    {
        get
        {
            return DirtyPath;
        }
        set
        {
            DirtyPath = value;
        }
    }

    public bool Selected
    {
        get { return selected; }
        set { selected = value; }
    }

    /// <summary>
    /// Lists are created here, so Divisions and InBattles exist before any other method or
    /// ParseFromXML runs; the symbol starts hidden until CoAnimateMovement finds the province
    /// unfogged.
    /// </summary>
    void Awake()
    {
        Divisions = new List<Division>();
        InBattles = new List<Battle>();

        ArmySymbol.gameObject.SetActive(false);

        PathToGo = new List<Province>();
    }

    public void AnimateMovement()
    {
        // Stops every coroutine on this component, so at most one movement animation runs at a
        // time.
        StopAllCoroutines();

        StartCoroutine(CoAnimateMovement());
    }

    /// <summary>
    /// Runs once per frame until the corps reaches its parent province's position, moving at
    /// Time.deltaTime units per frame, i.e. one world unit per second. The province is looked up
    /// once and cached for the whole run.
    /// </summary>
    IEnumerator CoAnimateMovement()
    {
        Province place = null;
        bool firstUpdateDone = false;

        while (true)
        {
            yield return null;

            if (transform.position != transform.parent.position)
            {
                // While the symbol is hidden, it is shown only once the current province is not
                // fogged; ArmySymbol.UpdateData runs only the first time it is shown in this run.
                if (!ArmySymbol.gameObject.activeSelf)
                {
                    if (place == null)
                    {
                        place = GetPlace();
                    }

                    if (!place.Fogged)
                    {
                        if (!firstUpdateDone)
                        {
                            ArmySymbol.UpdateData();

                            firstUpdateDone = true;
                        }

                        ArmySymbol.gameObject.SetActive(true);
                    }
                }

                if (ArmySymbol.gameObject.activeSelf)
                {
                    transform.position = Vector3.MoveTowards(transform.position, transform.parent.position, Time.deltaTime);

                    // Remaining distance beyond which the corps snaps to its place instead of
                    // sliding; it widens to 1 when either the new or old province has ScaleLevel
                    // 1.
                    float teleportmaxdelta = 0.5f;

                    if (place == null)
                    {
                        place = GetPlace();
                    }

                    if (place.ScaleLevel == 1 || OldPlace != null && OldPlace.ScaleLevel == 1)
                    {
                        teleportmaxdelta = 1f;
                    }

                    // Example: with the 0.5 limit, a corps 0.7 units away jumps straight to the
                    // province, while one 0.3 away keeps sliding.
                    if ((transform.parent.position - transform.position).magnitude > teleportmaxdelta)
                    {
                        transform.position = transform.parent.position;
                    }

                    if (OldPlace.Fogged)
                    {
                        transform.position = transform.parent.position;
                    }

                    // On arrival the province refreshes its army symbol; the next frame sees equal
                    // positions and ends the loop.
                    if (transform.position == transform.parent.position)
                    {
                        if (place == null)
                        {
                            place = GetPlace();
                        }

                        place.UpdateArmySymbol();
                    }
                }
                else
                {
                    // A hidden symbol is never animated; the corps is placed at its province at
                    // once.
                    transform.position = transform.parent.position;
                }
            }
            else
            {
                break;
            }
        }
    }

    public bool HasMoveOrder()
    {
        // True only when a target exists and differs from the current province.
        return MoveTarget != GetPlace() && MoveTarget != null;
    }

    public bool IsInBattleDefender()
    {
        foreach (Battle batt in InBattles)
        {
            if (batt.Defenders.Contains(this))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsInBattleAttacker()
    {
        foreach (Battle batt in InBattles)
        {
            if (batt.Attackers.Contains(this))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsInBattle()
    {
        return InBattles.Count > 0;
    }

    public Province GetMoveTarget()
    {
        return MoveTarget;
    }

    /// <summary>
    /// OldPlace is recorded before any step so the animation and later checks know where this round
    /// started.
    /// </summary>
    public void DoNextRound()
    {
        OldPlace = transform.parent.GetComponent<Province>();

        if (InBattles.Count == 0)
        {
            // A corps in any battle never moves; otherwise it advances at most one province per
            // round.
            if (MoveTarget != null && GetPlace() != MoveTarget)
            {
                Province oldplace = GetPlace();

                Move();

                Province newplace = GetPlace();

                // Stats switch only when the step crosses between land and water; land-to-land or
                // water-to-water steps keep them as they are.
                if (oldplace != newplace)
                {
                    if (!oldplace.Terrain.Water && newplace.Terrain.Water)
                    {
                        OnEnteringWater();
                    }
                    if (oldplace.Terrain.Water && !newplace.Terrain.Water)
                    {
                        OnEnteringLand();
                    }
                }
            }
        }
        else
        {
            // A corps with zero organisation takes no action. Random.Range with ints excludes the
            // upper bound, so the index is always valid; e.g. with 3 battles it is 0, 1 or 2.
            if (GetOrg() > 0)
            {
                int rnd = UnityEngine.Random.Range(0, InBattles.Count);

                InBattles[rnd].DoAction(this);
            }
        }
    }

    /// <summary>
    /// Leaves only the battles where this corps attacks, then clears the move order by making the
    /// current province the target.
    /// </summary>
    public void CancelAttack()
    {
        // Iterates over a copy, so the loop keeps working if LetLeave changes InBattles.
        foreach (Battle batt in new List<Battle>(InBattles))
        {
            if (batt.Attackers.Contains(this))
            {
                batt.LetLeave(this);
            }
        }

        MoveTarget = GetPlace();

        // On water the water stats are applied again, resetting attack and defense to their sea
        // values.
        if (GetPlace().Terrain.Water)
        {
            OnEnteringWater();
        }
    }

    /// <summary>
    /// Searches neighbours in fixed priority passes and returns the first match in Neighbours
    /// order; null means no neighbour qualifies. On water: own occupied calm sea, then empty sea,
    /// then calm sea with no nation at war with the owner, then own occupied sea even with a
    /// battle.
    /// </summary>
    public Province GetProvinceForRetreat()
    {
        if (GetPlace().Terrain.Water)
        {
            // Find a province that this nation owns
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (!prov.AbandonedBy(OwnedBy) && prov.Terrain.Water && prov.CountCorpsOf(OwnedBy) > 0 && prov.CountCorpsInBattle() == 0)
                {
                    return prov;
                }
            }

            // Find an empty province
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (prov.Terrain.Water && prov.CountCorps() == 0)
                {
                    return prov;
                }
            }

            // Find a province wether or not this nation is there
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (prov.Terrain.Water && prov.CountCorps() > 0 && prov.CountCorpsInBattle() == 0)
                {
                    bool noEnemy = true;

                    foreach (Nation n in prov.GetNationsOnIt())
                    {
                        if (n != OwnedBy && OwnedBy.Diplomacy.HasActive<ContractWar>(OwnedBy, n))
                        {
                            noEnemy = false;
                        }
                    }

                    if (noEnemy)
                    {
                        return prov;
                    }
                }
            }

            // Find a province this nation owns, even if ther is another battle going on
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (!prov.AbandonedBy(OwnedBy) && prov.Terrain.Water && prov.CountCorpsOf(OwnedBy) > 0 && prov.CountCorpsInBattle() > 0)
                {
                    return prov;
                }
            }
        }

        // On land: owned and controlled calm provinces, then controlled but foreign-owned calm
        // ones, then owned provinces held by another with no corps, then provinces with a battle
        // where own corps stand but the owner is not defending.
        if (!GetPlace().Terrain.Water)
        {
            // Find a free province we own, or where we are owner and we control it
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (!prov.AbandonedBy(OwnedBy) && prov.OwnedBy == OwnedBy && prov.ControlledBy == OwnedBy && prov.CountCorpsInBattle() == 0)
                {
                    return prov;
                }
            }

            // Another province where we control it
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (!prov.AbandonedBy(OwnedBy) && prov.OwnedBy != OwnedBy && prov.ControlledBy == OwnedBy && prov.CountCorpsInBattle() == 0)
                {
                    return prov;
                }
            }
            // Another province we own
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (prov.OwnedBy == OwnedBy && prov.ControlledBy != OwnedBy && prov.CountCorps() == 0)
                {
                    return prov;
                }
            }


            // Another province where we control it and has batle
            foreach (Province prov in GetPlace().Neighbours)
            {
                if (!prov.AbandonedBy(OwnedBy) && prov.CountCorpsInBattle() > 0 && prov.CountCorpsOf(OwnedBy) > 0 && !prov.IsDefendedBy(OwnedBy))
                {
                    return prov;
                }
            }
        }


        return null;
    }

    /// <summary>
    /// Leaves every battle first, so the retreat search and the later move are not blocked by
    /// battle membership.
    /// </summary>
    public void Retreat()
    {
        foreach (Battle batt in new List<Battle>(InBattles))
        {
            batt.LetLeave(this);
        }

        Province retreatTarget = GetProvinceForRetreat();

        // Without a retreat target the corps is destroyed and a death symbol marks the spot;
        // otherwise a surrender symbol is shown and a move order is given.
        if (retreatTarget == null)
        {

            CancelAttack();

            WorldController.Instance.CreateFieldSymbol(transform.position, DeathSymbol, 0.35f);
            MilitaryController.Instance.DeleteCorps(this);
        }
        else
        {
            WorldController.Instance.CreateFieldSymbol(transform.position, SurrenderSymbol, 0.25f);
            MoveTo(retreatTarget);
        }

        Surrendered = true;
    }

    public Province GetPlace()
    {
        return transform.parent.GetComponent<Province>();
    }

    /// <summary>
    /// The path is marked dirty only for a new target that differs from the current province, so
    /// repeating the same order keeps the existing path.
    /// </summary>
    public void MoveTo(Province target)
    {
        Province prevTarg = MoveTarget;

        MoveTarget = target;

        if (target != GetPlace() && target != prevTarg)
        {
            DirtyPath = true;
        }
    }

    /// <summary>
    /// Steps one province along PathToGo by reparenting the corps; the world position is kept, so
    /// the animation slides it to the new parent instead of jumping.
    /// </summary>
    void Move()
    {
        if (DirtyPath)
        {
            PathToGo = Pathfinder.GetPath(GetPlace(), MoveTarget);

            DirtyPath = false;
        }

        // With one entry or fewer the corps is already at the end of its path and does not move.
        if (PathToGo.Count > 1)
        {
            transform.SetParent(PathToGo[1].transform, true);
            PathToGo.RemoveAt(0);
        }

        if (PathToGo.Count <= 1 && Surrendered)
        {
            Surrendered = false;
        }
    }

    /// <summary>
    /// Ratio of summed organisation to summed maximum; e.g. divisions at 30/50 and 20/50 give
    /// 50/100 = 0.5.
    /// </summary>
    public float GetOrgPercent()
    {
        return GetOrg() / GetMaxOrg();
    }

    public float GetMaxOrg()
    {
        float maxOrg = 0;

        foreach (Division d in Divisions)
        {
            maxOrg += d.MaxOrganisation;
        }

        return maxOrg;
    }

    /// <summary>
    /// Sums each division's land maximum from its modernizer, ignoring any water cap currently set
    /// on MaxOrganisation.
    /// </summary>
    public float GetMaxOrgLand()
    {
        float maxOrgOnLand = 0;

        foreach (Division d in Divisions)
        {
            maxOrgOnLand += d.GetComponent<DivisionModernizer>().GetPossibleMaxOrg();
        }

        return maxOrgOnLand;
    }

    public float GetOrg()
    {
        float org = 0;

        foreach (Division d in Divisions)
        {
            org += d.Organisation;
        }

        return org;
    }

    /// <summary>
    /// Counts divisions by DivisionName and returns one of the most common kind; on a tie the first
    /// one seen is kept, and an empty list gives null.
    /// </summary>
    public Division GetMostOftenDivision()
    {
        Division mostOften = null;
        int mostOftenCount = 0;

        foreach (Division d in Divisions)
        {
            int sameNameCount = 0;

            foreach (Division dd in Divisions)
            {
                if (dd.DivisionName == d.DivisionName)
                {
                    sameNameCount++;
                }
            }

            if (mostOften == null || sameNameCount > mostOftenCount)
            {
                mostOften = d;
                mostOftenCount = sameNameCount;
            }
        }

        return mostOften;
    }

    /// <summary>
    /// Same as the parameterless version, but divides each division's organisation by the given
    /// maximum. ParseFromXML passes 50 because saved sea organisation is already on the 50 scale,
    /// so e.g. 30 stays 30.
    /// </summary>
    public void OnEnteringWater(float maxOrg)
    {
        foreach (Division d in Divisions)
        {
            float ratio = Mathf.Clamp01(d.Organisation / maxOrg);
            d.MaxOrganisation = 50;

            d.Organisation = d.MaxOrganisation * ratio;

            d.Defense = 0;
            d.StaticDefense = 0;
            d.HardAttack = 1;
            d.SoftAttack = 1;
        }
    }

    /// <summary>
    /// Keeps each division's organisation share while the maximum becomes 50: 60 of 120 (0.5)
    /// becomes 25 of 50. The share is clamped to 0..1. Attack drops to 1 and defense to 0.
    /// </summary>
    public void OnEnteringWater()
    {
        foreach (Division d in Divisions)
        {
            float ratio = Mathf.Clamp01(d.Organisation / d.MaxOrganisation);
            d.MaxOrganisation = 50;

            d.Organisation = d.MaxOrganisation * ratio;

            d.Defense = 0;
            d.StaticDefense = 0;
            d.HardAttack = 1;
            d.SoftAttack = 1;
        }
    }

    /// <summary>
    /// The share is taken before CalculateFinalValues resets organisation and maximum, then
    /// reapplied: 25 of 50 with a land maximum of 120 becomes 60.
    /// </summary>
    public void OnEnteringLand()
    {
        foreach (Division d in Divisions)
        {
            float ratio = d.Organisation / d.MaxOrganisation;
            d.GetComponent<DivisionModernizer>().CalculateFinalValues();

            d.Organisation = d.MaxOrganisation * ratio;
        }
    }

    public void LeaveAllBattles()
    {
        // Iterates over a copy, so the loop keeps working if LetLeave changes InBattles.
        foreach (Battle batt in new List<Battle>(InBattles))
        {
            batt.LetLeave(this);
        }
    }

    /// <summary>
    /// Counts the distinct provinces that attackers come from, across all battles where this corps
    /// defends; e.g. three attackers from two provinces give 2. Without such battles it returns 0.
    /// </summary>
    public int CountAttackingDirections()
    {
        if (InBattles.Count > 0)
        {
            HashSet<Province> aProvs = null;

            foreach (Battle batt in InBattles)
            {
                if (batt.Defenders.Contains(this))
                {
                    foreach (Corps c in batt.Attackers)
                    {
                        if (aProvs == null)
                        {
                            aProvs = new HashSet<Province>();
                        }

                        aProvs.Add(c.GetPlace());
                    }
                }

            }

            if (aProvs != null)
            {
                return aProvs.Count;
            }

        }

        return 0;
    }

    /// <summary>
    /// Stores references as UIDs; moveTarget is written only when a target is set, and divisions
    /// are nested under a divisions element.
    /// </summary>
    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement node = document.CreateElement("corps");
        node.SetAttribute("uid", GetComponent<UIDContainer>().UID);
        node.SetAttribute("ownedBy", OwnedBy.GetComponent<UIDContainer>().UID);
        node.SetAttribute("place", GetPlace().GetComponent<UIDContainer>().UID);
        node.SetAttribute("oldPlace", OldPlace.GetComponent<UIDContainer>().UID);

        if (GetMoveTarget() != null)
        {
            node.SetAttribute("moveTarget", GetMoveTarget().GetComponent<UIDContainer>().UID);
        }

        node.SetAttribute("surrendered", Surrendered.ToString());

        XmlElement divisionsNode = document.CreateElement("divisions");
        node.AppendChild(divisionsNode);
        foreach (Division div in Divisions)
        {
            divisionsNode.AppendChild(div.GetXMLElement(document));
        }

        return node;
    }

    /// <summary>
    /// The owner must be resolved before the divisions, because it supplies the buildable
    /// templates. The parent must be set before GetPlace is used.
    /// </summary>
    public void ParseFromXML(XmlElement element)
    {
        GetComponent<UIDContainer>().UID = element.GetAttribute("uid");
        OwnedBy = WorldController.Instance.GetNationByUID(element.GetAttribute("ownedBy"));
        transform.SetParent(WorldController.Instance.GetProvinceByUID(element.GetAttribute("place")).transform);
        OldPlace = WorldController.Instance.GetProvinceByUID(element.GetAttribute("oldPlace"));

        if (element.HasAttribute("moveTarget"))
        {
            // MoveTarget is cleared first, so the order given through MilitaryController counts as
            // a new target and marks the path dirty.
            MoveTarget = null;
            MilitaryController.Instance.GiveOrderMove(this, WorldController.Instance.GetProvinceByUID(element.GetAttribute("moveTarget")));
        }

        Surrendered = bool.Parse(element.GetAttribute("surrendered"));

        // Places the corps exactly on its province, so no movement animation is pending after
        // loading.
        transform.localPosition = Vector3.zero;

        foreach (XmlElement divisionNode in element.GetElementsByTagName("divisions")[0].ChildNodes)
        {
            foreach (GameObject buildable in OwnedBy.Production.BuildableDivisions)
            {
                // Division names are saved with spaces as underscores and turned back here before
                // matching a template.
                if (buildable.GetComponent<Division>().DivisionName == divisionNode.GetAttribute("name").Replace('_', ' '))
                {
                    GameObject divisionObject = Instantiate(buildable);

                    divisionObject.transform.SetParent(transform);
                    divisionObject.GetComponent<Division>().OwnedBy = OwnedBy;
                    divisionObject.GetComponent<Division>().ParseFromXML(divisionNode);
                    // Passing true keeps the organisation just read from the save instead of
                    // resetting it to the level's value.
                    divisionObject.GetComponent<DivisionModernizer>().CalculateFinalValues(true);

                    Divisions.Add(divisionObject.GetComponent<Division>());
                }
            }
        }

        if (GetPlace().Terrain.Water)
        {
            OnEnteringWater(50);
        }
    }
}
