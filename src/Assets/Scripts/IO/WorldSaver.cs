/*
 * SaveToXML pulls the state from the world, relation, military, market and player singletons into
 * one XmlDocument and writes it to the given path only at the end, so all those Instance fields
 * must be set before it runs. The contract list is built once at the start. Nations and messages
 * refer to contracts by their index in that list, which ties those sections to the order
 * GetAllContracts gives. AddNation writes one nation's subtree. The static helpers Add and Set
 * turn name, value pairs into attributes, and UID and UIDs turn references into text.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Writes the whole game into one XML file, that WorldLoader reads back: one element per part, attributes for values,
/// the nations, provinces and corps named by their UIDs.
/// </summary>
public class WorldSaver : MonoBehaviour
{
    public static WorldSaver Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SaveToXML(string path)
    {
        WorldController world = WorldController.Instance;
        XmlDocument document = new XmlDocument();
        XmlElement root = Add(document, "savegame");
        root.AppendChild(world.GetXMLElement(document));
        // Copied once into a list so that every later IndexOf sees the same order; a contract that
        // is not in it is written as index -1.
        List<ContractGeneral> contracts = new List<ContractGeneral>(world.GetAllContracts());
        XmlElement list = Add(root, "nations");
        foreach (Nation nation in world.Nations)
        {
            this.AddNation(list, nation, contracts);
        }
        list = Add(root, "provinces");
        foreach (Province province in world.Provinces)
        {
            List<string> neighbours = new List<string>();
            foreach (Province neighbour in province.Neighbours)
            {
                neighbours.Add(UID(neighbour));
            }
            // Neighbours become one attribute of UIDs separated by single spaces; a province
            // without owner or controller gets an empty string for that attribute.
            XmlElement element = Add(list, "province", "uid", UID(province), "x", province.transform.position.x, "y", province.transform.position.y,
                "owner", UID(province.OwnedBy), "controller", UID(province.ControlledBy), "terrain", province.Terrain.Name, "scale", province.ScaleLevel,
                "neighbours", string.Join(" ", neighbours));
            XmlElement parts = Add(element, "resources");
            foreach (Resource resource in province.AllResources)
            {
                parts.AppendChild(resource.GetXMLElement(document));
            }
            parts = Add(element, "enhancements");
            foreach (ProvinceEnhancement enhancement in province.GetEnhancements())
            {
                parts.AppendChild(enhancement.GetXMLElement(document));
            }
        }
        list = Add(root, "contracts");
        foreach (ContractGeneral contract in contracts)
        {
            XmlElement element = Add(list, "contract", "name", contract.ContractName, "initiator", UID(contract.Initiator), "members", UIDs(contract.Members));
            // Only peace and gift contracts carry extra terms; other contract kinds are written
            // with name, initiator and members alone.
            if (contract is ContractPeace peace)
            {
                Set(element, "white", peace.WhitePeace, "annex", peace.Annexation, "claimed", peace.ClaimedProvinces, "take", peace.TakeResourcesPercent);
            }
            if (contract is ContractGift gift)
            {
                Set(element, "share", gift.Share);
            }
        }
        list = Add(root, "messages");
        // A message may sit in both the sender's outgoing and the receiver's incoming list, so
        // Contains skips ones already gathered and each message is written once, in the order the
        // nations are visited.
        List<DiplomaticMessage> messages = new List<DiplomaticMessage>();
        foreach (Nation nation in world.Nations)
        {
            messages.AddRange(nation.Diplomacy.OutgoingMessages.FindAll(m => !messages.Contains(m)));
            messages.AddRange(nation.Diplomacy.IncomingMessages.FindAll(m => !messages.Contains(m)));
        }
        foreach (DiplomaticMessage message in messages)
        {
            // The out and in flags record which of the two lists held the message, since it may be
            // in one of them, or in both.
            Add(list, "message", "sender", UID(message.Sender), "receiver", UID(message.Receiver), "contract", contracts.IndexOf(message.RelatedContract),
                "offer", message.IsOffer, "invitation", message.IsInvitation, "accepted", message.Accepted, "declined", message.Declined,
                "canceled", message.Canceled, "processed", message.AlreadyProcessed,
                "out", message.Sender.Diplomacy.OutgoingMessages.Contains(message), "in", message.Receiver.Diplomacy.IncomingMessages.Contains(message));
        }
        root.AppendChild(RelationController.Instance.GetXMLElement(document));
        list = Add(root, "corpsList");
        foreach (Corps corps in world.CorpsList)
        {
            list.AppendChild(corps.GetXMLElement(document));
        }
        list = Add(root, "battles");
        foreach (Battle battle in MilitaryController.Instance.Battles)
        {
            list.AppendChild(battle.GetXMLElement(document));
        }
        list = Add(root, "offers");
        foreach (MarketOffer offer in MarketController.Instance.Offers)
        {
            Add(list, "offer", "seller", UID(offer.Seller), "offering", offer.Offering.ResourceName, "wannaHave", offer.WannaHave.ResourceName,
                "max", offer.MaxUnits, "costs", offer.CostsPerUnit, "age", offer.Age);
        }
        list = Add(root, "icbms");
        // Each child transform of the ICBM graphics container yields one element holding only the
        // UID of the target that MilitaryController returns for it.
        foreach (Transform icon in world.ContainerICBMGfx.transform)
        {
            Add(list, "icbm", "target", UID(MilitaryController.Instance.GetICBMTarget(icon)));
        }
        list = Add(root, "orders");
        // Strategic orders are components on the player object, one element each.
        foreach (StrategicOrder order in Player.Instance.GetComponents<StrategicOrder>())
        {
            list.AppendChild(order.GetXMLElement(document));
        }
        root.AppendChild(Player.Instance.GetXMLElement(document));
        // The file is only touched here, after the whole tree is built; an exception from
        // XmlDocument.Save reaches the caller.
        document.Save(path);
    }

    private void AddNation(XmlElement list, Nation nation, List<ContractGeneral> contracts)
    {
        XmlDocument document = list.OwnerDocument;
        AIMain ai = nation.GetComponent<AIMain>();
        // Each contract the nation takes part in becomes its index in the shared list, joined with
        // spaces; contracts at positions 0 and 3 give "0 3".
        List<int> current = nation.Diplomacy.GetCurrentContracts_Internal().ConvertAll(c => contracts.IndexOf(c));
        XmlElement element = Add(list, "nation", "uid", UID(nation), "r", nation.NationColor.r, "g", nation.NationColor.g, "b", nation.NationColor.b,
            "flag", nation.Flag.name, "realFlag", nation.HasRealFlag, "ai", ai.enabled, "infanterist", ai.Char_ArmyType_Infanterist,
            "motorized", ai.Char_ArmyType_Motorized, "supplies", nation.Industry.SuppliesShare, "icbms", nation.Production.ReadyICBMs,
            "contracts", string.Join(" ", current));
        XmlElement parts = Add(element, "globalAims");
        // Global aims keep no data here: each becomes an empty element named after its type, which
        // Nation.ParseAimsFromXML turns back into a component through Type.GetType.
        foreach (GlobalAim aim in nation.GetComponents<GlobalAim>())
        {
            Add(parts, aim.GetType().Name);
        }
        parts = Add(element, "localAims");
        foreach (LocalAim aim in nation.GetComponents<LocalAim>())
        {
            parts.AppendChild(aim.GetXMLElement(document));
        }
        parts = Add(element, "resources");
        // The six national resources are written in this fixed order, each as its Resource
        // component's element.
        foreach (GameObject resource in new[] { nation.ResourceMetal, nation.ResourceOil, nation.ResourceMaterial, nation.ResourceMoney, nation.ResourceManpower, nation.ResourceIndustry })
        {
            parts.AppendChild(resource.GetComponent<Resource>().GetXMLElement(document));
        }
        parts = Add(element, "research");
        foreach (GameObject tech in nation.Research.Technologies)
        {
            parts.AppendChild(tech.GetComponent<Technology>().GetXMLElement(document));
        }
        parts = Add(element, "building");
        foreach (GameObject building in nation.Production.CurrentlyBuilding)
        {
            XmlElement build = (XmlElement)parts.AppendChild(building.GetComponent<Buildable>().GetXMLElement(document));
            // A build that modernizes divisions nests its modernizer's element inside the build
            // element.
            if (building.GetComponent<DivisionModernizer>() != null)
            {
                build.AppendChild(building.GetComponent<DivisionModernizer>().GetXMLElement(document));
            }
        }
        parts = Add(element, "placable");
        foreach (GameObject division in nation.Production.PlacableDivisions)
        {
            parts.AppendChild(division.GetComponent<Division>().GetXMLElement(document));
        }
        Add(element, "statistics", "rating", nation.GetComponent<Statistics>().Rating);
    }

    /// <summary>
    /// Appends a child element with the attributes given as name, value pairs.
    /// </summary>
    private static XmlElement Add(XmlNode parent, string name, params object[] attributes)
    {
        // OwnerDocument is null when the parent is the document itself, as for the root element,
        // so the parent is then cast to XmlDocument.
        XmlElement element = (parent.OwnerDocument ?? (XmlDocument)parent).CreateElement(name);
        parent.AppendChild(element);
        Set(element, attributes);
        return element;
    }

    private static void Set(XmlElement element, params object[] attributes)
    {
        // Even positions are attribute names and must be strings, odd positions are values turned
        // into text with ToString; a list of odd length or a null value throws.
        for (int i = 0; i < attributes.Length; i += 2)
        {
            element.SetAttribute((string)attributes[i], attributes[i + 1].ToString());
        }
    }

    /// <summary>
    /// The UID of a nation, province or corps; empty for none.
    /// </summary>
    private static string UID(Component owner)
    {
        return owner != null ? owner.GetComponent<UIDContainer>().UID : string.Empty;
    }

    private static string UIDs(List<Nation> nations)
    {
        // Three nations give three UIDs separated by spaces, and an empty list gives an empty
        // string.
        return string.Join(" ", nations.ConvertAll(n => UID(n)));
    }
}
