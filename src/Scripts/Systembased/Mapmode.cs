/*
 * Base class for map display modes. Activate restores terrain sprites and applies fog of war for
 * the viewing nation. Fog is recomputed in two passes over all provinces: first everything not
 * controlled by the viewer, plus all water, is fogged; then the viewer's own, occupied and allied
 * areas and their neighbours are revealed. Only provinces whose fog changed are redrawn.
 * OnProvinceClick is the hook for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Mapmode : MonoBehaviour
{
    public string Tooltip;

    public virtual void Activate(Nation viewer)
    {
        ActivateFogOfWar(viewer);

        foreach (Province prov in WorldController.Instance.Provinces)
        {
            Sprite terrainSprite = prov.Terrain.GetSprite();

            // The sprite is assigned only when it differs, so unchanged provinces are left alone.
            if (prov.SpriteRenderer.sprite != terrainSprite)
            {
                prov.SpriteRenderer.sprite = terrainSprite;
            }
        }
    }

    /// <summary>
    /// Does nothing when fog of war is off in the world settings or no viewer is given.
    /// </summary>
    public virtual void ActivateFogOfWar(Nation view)
    {
        if (!WorldSettings.Instance.FogOfWar)
        {
            return;
        }
        if (view != null)
        {
            // Collects every province whose fog flag flipped, so each is redrawn only once at the
            // end, even if it flips in both passes.
            HashSet<Province> updates = new HashSet<Province>();

            // Checked once so the per-province alliance lookups are skipped for nations without
            // any alliance.
            bool hasAlly = view.Diplomacy.CountActiveContracts<ContractAlliance>() > 0;

            foreach (Province prov in WorldController.Instance.Provinces)
            {
                // Water is always fogged in this pass, even if the viewer controls it; it is
                // revealed only through corps, neighbours or allies below.
                if (prov.ControlledBy != view || prov.Terrain.Water)
                {
                    if (!prov.Fogged)
                    {
                        prov.Fogged = true;
                        updates.Add(prov);
                    }

                }
            }

            foreach (Province prov in WorldController.Instance.Provinces)
            {
                // A province is revealed, together with all its neighbours, if the viewer controls
                // it, has corps there, or is allied with its controller.
                if (prov.ControlledBy == view || prov.CountCorpsOf(view) > 0 || (hasAlly && view.Diplomacy.HasActive<ContractAlliance>(view, prov.ControlledBy)))
                {
                    if (prov.Fogged)
                    {
                        prov.Fogged = false;
                        updates.Add(prov);
                    }

                    foreach (Province neigh in prov.Neighbours)
                    {
                        if (neigh.Fogged)
                        {
                            neigh.Fogged = false;
                            updates.Add(neigh);
                        }
                    }
                }

                bool ally = false;
                // A province counts as allied if another nation controls it and that nation is
                // allied with the viewer; on water, allied corps standing there also count.
                ally = hasAlly && prov.ControlledBy != view && prov.ControlledBy != null && view.Diplomacy.HasActive<ContractAlliance>(view, prov.ControlledBy);

                if (prov.Terrain.Water && hasAlly)
                {
                    foreach (Nation n in prov.GetNationsOnIt())
                    {
                        if (view != n && view.Diplomacy.HasActive<ContractAlliance>(view, n))
                        {
                            ally = true;
                            break;
                        }
                    }
                }

                if (ally)
                {
                    if (prov.Fogged)
                    {
                        prov.Fogged = false;
                        updates.Add(prov);
                    }

                    foreach (Province neigh in prov.Neighbours)
                    {
                        // Around allied areas, only water and provinces held by non-allied third
                        // nations are revealed; others are handled by their own checks.
                        if (neigh.Terrain.Water || (neigh.ControlledBy != null && neigh.ControlledBy != view && !view.Diplomacy.HasActive<ContractAlliance>(view, neigh.ControlledBy)))
                        {
                            if (neigh.Fogged)
                            {
                                neigh.Fogged = false;
                                updates.Add(neigh);
                            }
                        }
                    }
                }
            }
            foreach (Province prov in updates)
            {
                prov.UpdateColor();
                prov.UpdateArmySymbol();
            }
        }
    }

    public virtual void OnProvinceClick(Province clicked)
    {
        // Clicks that arrive after the camera scrolled more than 0.25 end here; in this base
        // method the body ends either way.
        if (MainCamera.Instance.GetComponent<CamTouchScrolling>().CurrentScrollDistance > 0.25f)
        {
            return;
        }
    }
}
