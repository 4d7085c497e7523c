using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class Nation : MonoBehaviour
{
    public WorldController World;

    public Color NationColor;
    public Sprite Flag;
    public bool HasRealFlag;

    /// <summary>
    /// Set when the scenario gives the global aims, so the world generator does not choose them.
    /// </summary>
    public bool WorldGenerator_IgnoreAims;

    public GameObject ResourceMetal;
    public GameObject ResourceOil;
    public GameObject ResourceMaterial;
    public GameObject ResourceMoney;
    public GameObject ResourceManpower;
    public GameObject ResourceIndustry;

    public NationDiplomacy Diplomacy;
    public NationProduction Production;
    public NationResearch Research;
    public NationIndustry Industry;

    /// <summary>
    /// Shows the nation's flag on the image, tinted with the nation's colour where it has no real flag.
    /// </summary>
    public void ShowFlag(Image image)
    {
        image.sprite = this.Flag;
        image.color = this.HasRealFlag ? Color.white : this.NationColor;
    }

    public void SetColor(float r, float g, float b)
    {
        this.NationColor = new Color(r, g, b);
    }

    public void SetAI(bool AI)
    {
        this.GetComponent<AIMain>().enabled = AI;
    }

    public bool HasGlobalAim<T>() where T : GlobalAim
    {
        return this.GetComponent<T>() != null;
    }

    public List<Resource> GetTradableResources_Internal()
    {
        return new List<Resource>
        {
            this.ResourceMetal.GetComponent<Resource>(),
            this.ResourceOil.GetComponent<Resource>(),
            this.ResourceMaterial.GetComponent<Resource>(),
            this.ResourceMoney.GetComponent<Resource>()
        };
    }

    public Resource GetResourceByName(string name)
    {
        foreach (GameObject item in new GameObject[] { this.ResourceMetal, this.ResourceOil, this.ResourceMaterial, this.ResourceMoney, this.ResourceManpower, this.ResourceIndustry })
        {
            if (item.GetComponent<Resource>().ResourceName == name)
            {
                return item.GetComponent<Resource>();
            }
        }
        return null;
    }

    /// <summary>
    /// Takes the flag that the scenario names ("flag" attribute) from WorldController.FlagSprites.
    /// </summary>
    public void ParseFlagFromXML(XmlElement element)
    {
        if (element.HasAttribute("flag"))
        {
            foreach (Sprite sprite in this.World.FlagSprites)
            {
                if (sprite.name == element.GetAttribute("flag"))
                {
                    this.Flag = sprite;
                    this.HasRealFlag = true;
                }
            }
        }
    }

    /// <summary>
    /// Adds the global aims that the scenario lists under "globalAims".
    /// </summary>
    public void ParseAimsFromXML(XmlElement element)
    {
        foreach (XmlElement aims in element.GetElementsByTagName("globalAims"))
        {
            foreach (XmlNode aim in aims.ChildNodes)
            {
                System.Type type = System.Type.GetType(aim.Name);
                if (aim is XmlElement && type != null && type.IsSubclassOf(typeof(GlobalAim)) && this.GetComponent(type) == null)
                {
                    this.gameObject.AddComponent(type);
                }
            }
        }
    }

    /// <summary>
    /// Recalculates what the nation's resources produce and cost per round.
    /// </summary>
    public void UpdateNationalResources()
    {
        foreach (GameObject item in new GameObject[] { this.ResourceIndustry, this.ResourceMetal, this.ResourceOil, this.ResourceMaterial, this.ResourceMoney, this.ResourceManpower })
        {
            this.UpdateNationalResourceAmount(item.GetComponent<Resource>().ResourceName);
        }
    }

    public void UpdateNationalResourceAmount(string resourceName)
    {
        // The sum over the provinces that the nation owns and controls, times the technologies' factors: the industry points
        // as the amount, the others as the production per round, less their costs per round (research, oil supplies).
        Resource resource = this.GetResourceByName(resourceName);
        float sum = 0;
        foreach (Province province in WorldController.Instance.GetOwnedAndControlledProvinces(this))
        {
            foreach (Resource item in province.AllResources)
            {
                if (item.ResourceName == resourceName)
                {
                    sum += resource.Industry ? item.Amount : item.ProductionPerRound;
                }
            }
        }
        if (resource.Industry)
        {
            resource.Amount = sum * (1 + this.Research.GetBonus<TechEarlyIndustry>() + this.Research.GetBonus<TechAdvancedIndustry>());
        }
        else if (resource.Metal)
        {
            resource.ProductionPerRound = sum * (1 + this.Research.GetBonus<TechMetal>());
        }
        else if (resource.Oil)
        {
            resource.ProductionPerRound = sum * (1 + this.Research.GetBonus<TechOil>()) - this.Industry.GetOilSuppliesIP();
        }
        else if (resource.Material)
        {
            resource.ProductionPerRound = sum * (1 + this.Research.GetBonus<TechMaterial>());
        }
        else if (resource.Money)
        {
            resource.ProductionPerRound = sum - this.Research.GetFinalCosts();
        }
        else
        {
            resource.ProductionPerRound = sum;
        }
    }

    public void DoNextRound()
    {
        // The resources grow by their production, then the builds and the research go on.
        this.UpdateNationalResources();
        foreach (GameObject item in new GameObject[] { this.ResourceMetal, this.ResourceOil, this.ResourceMaterial, this.ResourceMoney, this.ResourceManpower })
        {
            item.GetComponent<Resource>().IncreaseAmount();
        }
        this.Production.DoNextRound();
        this.Research.DoNextRound();
    }
}
