/*
 * Restores a saved game from an XML document in dependency order. First come world settings, then
 * the nations with their UIDs, then the provinces in two passes, because a province's neighbours
 * may appear later in the document. Contracts are then built into a list whose positions serve as
 * the identifiers that the nation entries and messages use. After that, relations, corps, battles,
 * market offers, ICBM icons and the player's orders and data are read, and province symbols and
 * camera bounds are refreshed. Nations are matched to their XML entries by position, so LoadNation
 * depends on CreateNation appending nations in document order.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Rebuilds the game that WorldSaver wrote into the fresh world: nations and provinces first (with their UIDs), then
/// what refers to them.
/// </summary>
public class WorldLoader : MonoBehaviour
{
    public void LoadWorld(XmlDocument document)
    {
        WorldController world = WorldController.Instance;
        WorldGenerator generator = WorldGenerator.Instance;
        XmlElement root = document.DocumentElement;
        world.ParseFromXML(root["world"]);
        // Only identity, looks and aims are read here. The rest waits for LoadNation, because it
        // refers to contracts and provinces that don't exist yet.
        foreach (XmlElement element in root["nations"].ChildNodes)
        {
            Nation nation = world.CreateNation();
            nation.GetComponent<UIDContainer>().UID = element.GetAttribute("uid");
            nation.SetColor(F(element, "r"), F(element, "g"), F(element, "b"));
            nation.ParseFlagFromXML(element);
            nation.HasRealFlag = B(element, "realFlag");
            nation.ParseAimsFromXML(element);
        }
        // UID-to-province map, used below for neighbours and corps places.
        Dictionary<string, Province> provinces = new Dictionary<string, Province>();
        // The terrain is picked by its TerrainType name; no match passes null on to
        // CreateTerrainType.
        GameObject[] terrains = { generator.TerrainPlanePrefab, generator.TerrainWaterPrefab, generator.TerrainForestPrefab, generator.TerrainMountainsPrefab, generator.TerrainDesertPrefab };
        foreach (XmlElement element in root["provinces"].ChildNodes)
        {
            Province province = world.CreateProvince();
            province.GetComponent<UIDContainer>().UID = element.GetAttribute("uid");
            provinces.Add(province.GetComponent<UIDContainer>().UID, province);
            province.transform.position = new Vector2(F(element, "x"), F(element, "y"));
            province.ScaleLevel = int.Parse(element.GetAttribute("scale"));
            generator.CreateTerrainType(System.Array.Find(terrains, t => t.GetComponent<TerrainType>().Name == element.GetAttribute("terrain")), province);
            world.SetProvinceOwner(province, world.GetNationByUID(element.GetAttribute("owner")), false);
            world.SetProvinceController(province, world.GetNationByUID(element.GetAttribute("controller")), false);
            foreach (XmlElement resource in element["resources"].ChildNodes)
            {
                // XML element names carry underscores where resource names have blanks. A name
                // with no match makes Find return null, and the call then throws.
                province.AllResources.Find(r => r.ResourceName.Replace(' ', '_') == resource.Name).ParseFromXML(resource);
            }
            foreach (XmlElement enhancement in element["enhancements"].ChildNodes)
            {
                province.GetEnhancements().Find(e => e.Title.Replace(' ', '_') == enhancement.Name).ParseFromXML(enhancement);
            }
        }
        // The second pass runs once every province exists; an unknown neighbour UID throws
        // KeyNotFoundException.
        foreach (XmlElement element in root["provinces"].ChildNodes)
        {
            provinces[element.GetAttribute("uid")].Neighbours.UnionWith(List(element.GetAttribute("neighbours"), uid => provinces[uid]));
        }
        // Runs only after all provinces and neighbour sets are in place.
        generator.DetectBeaches();
        generator.SaveWaterProvinces();
        generator.DetectWholeWaters();

        // The position in this list is the contract index used in nation entries and messages.
        List<ContractGeneral> contracts = new List<ContractGeneral>();
        foreach (XmlElement element in root["contracts"].ChildNodes)
        {
            ContractGeneral contract = Instantiate(world.GetContractPrefab(element.GetAttribute("name"))).GetComponent<ContractGeneral>();
            contract.transform.SetParent(world.ContainerContracts.transform);
            contract.Initiator = world.GetNationByUID(element.GetAttribute("initiator"));
            // Blank-separated UIDs; an empty attribute gives no members.
            contract.Members = List(element.GetAttribute("members"), world.GetNationByUID);
            if (contract is ContractPeace peace)
            {
                peace.WhitePeace = B(element, "white");
                peace.Annexation = B(element, "annex");
                peace.ClaimedProvinces = int.Parse(element.GetAttribute("claimed"));
                peace.TakeResourcesPercent = F(element, "take");
            }
            if (contract is ContractGift gift)
            {
                gift.Share = F(element, "share");
            }
            contracts.Add(contract);
        }
        int index = 0;
        // The i-th nation element belongs to the i-th nation created above.
        foreach (XmlElement element in root["nations"].ChildNodes)
        {
            this.LoadNation(world.Nations[index++], element, contracts);
        }
        foreach (XmlElement element in root["messages"].ChildNodes)
        {
            // A negative index means the message has no contract.
            int contractIndex = int.Parse(element.GetAttribute("contract"));
            DiplomaticMessage message = new DiplomaticMessage
            {
                Sender = world.GetNationByUID(element.GetAttribute("sender")),
                Receiver = world.GetNationByUID(element.GetAttribute("receiver")),
                RelatedContract = contractIndex >= 0 ? contracts[contractIndex] : null,
                IsOffer = B(element, "offer"),
                IsInvitation = B(element, "invitation"),
                Accepted = B(element, "accepted"),
                Declined = B(element, "declined"),
                Canceled = B(element, "canceled"),
                AlreadyProcessed = B(element, "processed")
            };
            // A message flagged both out and in is the same object in both lists.
            if (B(element, "out"))
            {
                message.Sender.Diplomacy.OutgoingMessages.Add(message);
            }
            if (B(element, "in"))
            {
                message.Receiver.Diplomacy.IncomingMessages.Add(message);
            }
        }
        RelationController.Instance.ParseFromXML(root["relations"]);

        foreach (XmlElement element in root["corpsList"].ChildNodes)
        {
            // The corps is created without divisions; ParseFromXML fills in the rest.
            MilitaryController.Instance.CreateCorps(provinces[element.GetAttribute("place")], world.GetNationByUID(element.GetAttribute("ownedBy")), new Division[0]).ParseFromXML(element);
        }
        foreach (XmlElement element in root["battles"].ChildNodes)
        {
            Battle battle = Instantiate(MilitaryController.Instance.PrefabBattle).GetComponent<Battle>();
            battle.transform.SetParent(MilitaryController.Instance.transform);
            battle.ParseFromXML(element);
            MilitaryController.Instance.Battles.Add(battle);
        }
        foreach (XmlElement element in root["offers"].ChildNodes)
        {
            MarketOffer offer = MarketController.Instance.CreateOffer();
            offer.Seller = world.GetNationByUID(element.GetAttribute("seller"));
            // Both resources are looked up among the seller's own resources, by name.
            offer.Offering = offer.Seller.GetResourceByName(element.GetAttribute("offering"));
            offer.WannaHave = offer.Seller.GetResourceByName(element.GetAttribute("wannaHave"));
            offer.MaxUnits = F(element, "max");
            offer.CostsPerUnit = F(element, "costs");
            offer.Age = int.Parse(element.GetAttribute("age"));
        }
        foreach (XmlElement element in root["icbms"].ChildNodes)
        {
            world.CreateICBMIcon(world.GetProvinceByUID(element.GetAttribute("target")));
        }
        // Runs before the orders and player data are read.
        Player.Instance.Awake();
        foreach (XmlElement element in root["orders"].ChildNodes)
        {
            ((StrategicOrder)Player.Instance.gameObject.AddComponent(System.Type.GetType(element.Name))).ParseFromXML(element);
        }
        Player.Instance.ParseFromXML(root["player"]);
        // Done after all corps exist, so every province's army symbol matches the loaded state.
        foreach (Province province in world.Provinces)
        {
            province.UpdateArmySymbol();
        }
        MainCamera.Instance.GetComponent<CamTouchScrolling>().DetectBounds();
    }

    private void LoadNation(Nation nation, XmlElement element, List<ContractGeneral> contracts)
    {
        nation.SetAI(B(element, "ai"));
        nation.GetComponent<AIMain>().Char_ArmyType_Infanterist = B(element, "infanterist");
        nation.GetComponent<AIMain>().Char_ArmyType_Motorized = B(element, "motorized");
        nation.Industry.SuppliesShare = F(element, "supplies");
        nation.Production.ReadyICBMs = int.Parse(element.GetAttribute("icbms"));
        // Contract indices separated by blanks. Each nation gets the same contract objects, so
        // members share them.
        nation.Diplomacy.GetCurrentContracts_Internal().AddRange(List(element.GetAttribute("contracts"), i => contracts[int.Parse(i)]));
        foreach (XmlElement aim in element["localAims"].ChildNodes)
        {
            ((LocalAim)nation.gameObject.AddComponent(System.Type.GetType(aim.Name))).ParseFromXML(aim);
        }
        foreach (XmlElement resource in element["resources"].ChildNodes)
        {
            nation.GetResourceByName(resource.Name.Replace('_', ' ')).ParseFromXML(resource);
        }
        // Technologies are matched by position; more XML entries than technologies throws an
        // out-of-range exception.
        XmlNodeList techs = element["research"].ChildNodes;
        for (int i = 0; i < techs.Count; i++)
        {
            nation.Research.Technologies[i].GetComponent<Technology>().ParseFromXML((XmlElement)techs[i]);
        }
        // Queued builds are looked up among the buildable divisions plus the ICBM prefab.
        List<GameObject> buildables = new List<GameObject>(nation.Production.BuildableDivisions) { nation.Production.PrefabICBM };
        foreach (XmlElement build in element["building"].ChildNodes)
        {
            string name = build.GetAttribute("name");
            GameObject source = buildables.Find(b => b.GetComponent<Buildable>().BuildName.Replace(' ', '_') == name);
            if (build.HasAttribute("linkedProvince"))
            {
                // A build with a linked province copies that province's enhancement instead.
                source = WorldController.Instance.GetProvinceByUID(build.GetAttribute("linkedProvince")).GetEnhancements().Find(e => e.GetComponent<Buildable>().BuildName.Replace(' ', '_') == name).gameObject;
            }
            GameObject building = Instantiate(source);
            building.transform.SetParent(nation.Production.transform);
            building.GetComponent<Buildable>().ParseFromXML(build);
            if (build["divModernizer"] != null)
            {
                building.GetComponent<DivisionModernizer>().ParseFromXML(build["divModernizer"]);
                // Final values are computed only after the modernizer's saved data is read.
                building.GetComponent<DivisionModernizer>().CalculateFinalValues();
            }
            nation.Production.CurrentlyBuilding.Add(building);
        }
        foreach (XmlElement placable in element["placable"].ChildNodes)
        {
            GameObject division = Instantiate(nation.Production.BuildableDivisions.Find(d => d.GetComponent<Division>().DivisionName.Replace(' ', '_') == placable.GetAttribute("name")));
            division.transform.SetParent(nation.Production.transform);
            division.GetComponent<Division>().ParseFromXML(placable);
            division.GetComponent<DivisionModernizer>().CalculateFinalValues(true);
            nation.Production.PlacableDivisions.Add(division);
        }
        nation.GetComponent<Statistics>().Rating = F(element["statistics"], "rating");
    }

    private static float F(XmlElement element, string name)
    {
        // Throws when the attribute is missing or not a number.
        return float.Parse(element.GetAttribute(name));
    }

    private static bool B(XmlElement element, string name)
    {
        return bool.Parse(element.GetAttribute(name));
    }

    /// <summary>
    /// The values of a list written as one attribute, separated by blanks.
    /// </summary>
    private static List<T> List<T>(string values, System.Converter<string, T> parse)
    {
        // For example, "a b  c" gives three values, because repeated blanks are skipped.
        return new List<string>(values.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)).ConvertAll(parse);
    }
}
