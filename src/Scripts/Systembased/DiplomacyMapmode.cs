/*
 * Colours each owned province by its standing with the viewer. The viewer's own provinces come
 * first, then war, alliance and non-aggression in that order, so only the first active contract
 * found counts. Any other province gets a red-to-green blend by relation. Ownerless provinces are
 * skipped and keep their colour.
 */
using UnityEngine;

/// <summary>
/// The map coloured by the viewer's relations and contracts.
/// </summary>
public class DiplomacyMapmode : Mapmode
{
    public override void Activate(Nation viewer)
    {
        base.Activate(viewer);

        foreach (Province prov in WorldController.Instance.Provinces)
        {
            Nation other = prov.OwnedBy;
            if (other == null)
            {
                continue;
            }
            Color color;
            if (other == viewer)
            {
                color = new Color(1f, 0.85f, 0.2f);
            }
            else if (viewer.Diplomacy.HasActive<ContractWar>(viewer, other))
            {
                color = new Color(0.3f, 0f, 0f);
            }
            else if (viewer.Diplomacy.HasActive<ContractAlliance>(viewer, other))
            {
                color = new Color(0f, 0.8f, 0.8f);
            }
            else if (viewer.Diplomacy.HasActive<ContractNonAggression>(viewer, other))
            {
                color = new Color(0.9f, 0.5f, 1f);
            }
            else
            {
                // A relation of -100 gives t = 0, pure red, and 100 gives t = 1, pure green;
                // Color.Lerp clamps t to 0..1.
                color = Color.Lerp(Color.red, new Color(0f, 1f, 0f), (RelationController.Instance.GetRelation(viewer, other) + 100) / 200);
            }
            prov.ShowColor(color);
        }
    }
}
