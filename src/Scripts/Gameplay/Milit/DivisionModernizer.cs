/*
 * Holds stat values for the first and last infantry tech level and interpolates between them by
 * CurrentLevel. CalculateFinalValues writes the results onto the Division on the same object and
 * adds the nation's research terrain bonuses. GetPossibleMaxOrg gives the land maximum
 * organisation scaled by the research factor. Only the level is saved, since every stat can be
 * computed again from it.
 */
using UnityEngine;
using System.Xml;

public class DivisionModernizer : MonoBehaviour, XMLManageable
{
    public Nation LinkedNation;

    public int CurrentLevel;

    public float StartSoftAttack;
    public float StartHardAttack;
    public float StartOrganisation;
    public float StartMaxOrganisation;
    public float StartDefense;
    public float StartStaticDefense;
    public float StartSupplyUsage;
    public float StartBonusDefForest;
    public float StartBonusDefPlane;
    public float StartBonusDefMountains;
    public float StartBonusDefDesert;

    public float EndSoftAttack;
    public float EndHardAttack;
    public float EndOrganisation;
    public float EndMaxOrganisation;
    public float EndDefense;
    public float EndStaticDefense;
    public float EndSupplyUsage;
    public float EndBonusDefForest;
    public float EndBonusDefPlane;
    public float EndBonusDefMountains;
    public float EndBonusDefDesert;

    /// <summary>
    /// Each stat is Start + (End - Start) / (MaxLevel - 1) * (CurrentLevel - 1), so level 1 yields
    /// Start and MaxLevel yields End. Example: Start 10, End 30, MaxLevel 5, level 3 gives 10 +
    /// 20/4 * 2 = 20.
    /// </summary>
    public void CalculateFinalValues(bool dontChangeOrg = false)
    {
        Division div = GetComponent<Division>();
        TechInfantry infTech = LinkedNation.Research.GetTech<TechInfantry>();

        // Attack, organisation and defense values are truncated to whole numbers; supply usage and
        // terrain bonuses keep fractions.
        div.SoftAttack = (int)(StartSoftAttack + (EndSoftAttack - StartSoftAttack) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        div.HardAttack = (int)(StartHardAttack + (EndHardAttack - StartHardAttack) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        // Callers that must keep the current organisation (loading, or OnEnteringLand rescaling)
        // pass true or restore it afterwards.
        if (!dontChangeOrg)
        {
            div.Organisation = (int)(StartOrganisation + (EndOrganisation - StartOrganisation) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        }
        div.MaxOrganisation = GetPossibleMaxOrg();
        div.Defense = (int)(StartDefense + (EndDefense - StartDefense) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        div.StaticDefense = (int)(StartStaticDefense + (EndStaticDefense - StartStaticDefense) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        div.SupplyUsage = StartSupplyUsage + (EndSupplyUsage - StartSupplyUsage) / (infTech.MaxLevel - 1) * (CurrentLevel - 1);
        div.BonusDefForest = StartBonusDefForest + (EndBonusDefForest - StartBonusDefForest) / (infTech.MaxLevel - 1) * (CurrentLevel - 1);
        div.BonusDefPlane = StartBonusDefPlane + (EndBonusDefPlane - StartBonusDefPlane) / (infTech.MaxLevel - 1) * (CurrentLevel - 1);
        div.BonusDefMountains = StartBonusDefMountains + (EndBonusDefMountains - StartBonusDefMountains) / (infTech.MaxLevel - 1) * (CurrentLevel - 1);
        div.BonusDefDesert = StartBonusDefDesert + (EndBonusDefDesert - StartBonusDefDesert) / (infTech.MaxLevel - 1) * (CurrentLevel - 1);
        // Research bonuses are added after interpolation, on top of the level-based terrain
        // values.
        div.BonusDefForest += LinkedNation.Research.BonusDefForest;
        div.BonusDefPlane += LinkedNation.Research.BonusDefPlane;
        div.BonusDefMountains += LinkedNation.Research.BonusDefMountains;
        div.BonusDefDesert += LinkedNation.Research.BonusDefDesert;
    }

    /// <summary>
    /// Example: Start 40, End 80, MaxLevel 5, level 2 gives 50 after truncation; with InfOrgFactor
    /// 1.2 the result is 60. The factor is applied after truncation, so the result may have a
    /// fraction.
    /// </summary>
    public float GetPossibleMaxOrg()
    {
        TechInfantry infTech = LinkedNation.Research.GetTech<TechInfantry>();

        float maxOrg = (int)(StartMaxOrganisation + (EndMaxOrganisation - StartMaxOrganisation) / (infTech.MaxLevel - 1) * (CurrentLevel - 1));
        maxOrg *= LinkedNation.Research.InfOrgFactor;

        return maxOrg;
    }
    public XmlElement GetXMLElement(XmlDocument document)
    {
        XmlElement node = document.CreateElement("divModernizer");
        node.SetAttribute("level", CurrentLevel.ToString());

        return node;
    }

    public void ParseFromXML(XmlElement element)
    {
        CurrentLevel = int.Parse(element.GetAttribute("level"));
    }
}
