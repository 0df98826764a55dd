/*
 * Dresses a DragonBones character by loading a texture for each clothing slot and swapping it into
 * that slot's display. The static recordId dictionary holds the chosen id per category across
 * instances, and Start calls ShowDressup to reapply it. The public GameObject overloads take the
 * id from the button's name and forward it to the private int overloads. Those record the id and
 * start one LoadTexture coroutine per slot, and the public overload then plays a particle at that
 * part's anchor.
 */
using UnityEngine;
using DragonBones;
using System.Collections.Generic;
public class ModelController : BaseView
{
    /// <summary>
    /// Filled from the children in Awake when left unassigned.
    /// </summary>
    public UnityArmatureComponent armature;

    public Transform jacketPos;
    public Transform pantPos;
    public Transform coatPos;
    public Transform shoePos;
    public Transform braceletPos;

    [Header("头发")]
    public Transform hair1;
    public Transform hair1_2;
    public Transform hair2;
    public Transform hair3;
    public Transform hair4;
    public Transform hair5;
    public Transform hair6;

    public int modelId = 1;

    public Particle2DSystem select_particle;

    public Sprite transparentSprite;

    private string dragonBoneName = "nan_nv_donghua";

    /// <summary>
    /// Static, so chosen ids persist across scenes and every instance reads the same choices.
    /// </summary>
    public static Dictionary<string, int> recordId = new Dictionary<string, int>();
    private void Awake()
    {
        if (armature == null)
        {
            armature = GetComponentInChildren<UnityArmatureComponent>();
        }
        // Anchors come from fixed child indices 1 to 5 and overwrite inspector values; reordering
        // the children moves where the particles play.
        jacketPos = transform.GetChild(1);
        pantPos = transform.GetChild(2);
        braceletPos = transform.GetChild(3);
        coatPos = transform.GetChild(4);
        shoePos = transform.GetChild(5);
    }

    void Start()
    {
        ShowDressup();
    }

    public void PlayDressupAnimation()
    {
        armature.animation.Play("huxi");
    }

    public void ChangeJacket(GameObject go)
    {
        // Takes the text after the last underscore, so a name of "top_12" yields "12"; a name
        // without underscores is parsed whole, and a non-numeric suffix makes int.Parse throw.
        string idx = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int id = int.Parse(idx);
        // For jackets and pants, ids of 0 or below become 1.
        if (id <= 0)
        {
            id = 1;
        }
        ChangeJacket(id);
        PlayParticle(jacketPos.position);
    }
    public void ChangePant(GameObject go)
    {
        string idx = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int id = int.Parse(idx);
        if (id <= 0)
        {
            id = 1;
        }
        ChangePant(id);
        PlayParticle(pantPos.position);
    }
    public void ChangeCoat(GameObject go)
    {
        string idx = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int id = int.Parse(idx);
        // Coats, shoes and bracelets pass the parsed id through without adjustment.
        ChangeCoat(id);
        PlayParticle(coatPos.position);
    }
    public void ChangeShoes(GameObject go)
    {
        string idx = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int id = int.Parse(idx);
        ChangeShoes(id);
        PlayParticle(shoePos.position);
    }
    public void ChangeBracelet(GameObject go)
    {
        string idx = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int id = int.Parse(idx);
        ChangeBracelet(id);
        PlayParticle(braceletPos.position);
    }
    void PlayParticle(Vector3 pos)
    {
        // No particle plays when none is assigned.
        if (select_particle)
        {
            select_particle.transform.position = pos;
            select_particle.Play();
        }
    }

    void ShowHair(int id, int colorIdx)
    {
        // Example: style 3 with color 2 loads "hairdesign/shair/3/2.png".
        string path = string.Format("hairdesign/shair/{0}/{1}.png", id, colorIdx);
       
        this.StartCoroutine(LoadTexture(path, (tx) =>
        {
            // Because a missing texture is swapped for transparentSprite's texture, the slot is
            // still replaced instead of keeping its previous image.
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            // Replaces the g_hair slot with a display named hair_new built from the loaded
            // texture.
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_hair", "hair_new", armature.armature.GetSlot("g_hair"), tx);
        }));
    }

    public void ShowDressup()
    {
        if (recordId.ContainsKey("hairstyle") && recordId["hairstyle"] > 0)
        {
            // The color defaults to the style id, so style 3 without a positive haircolor loads
            // "hairdesign/shair/3/3.png".
            int colorIdx = recordId["hairstyle"];
            if (recordId.ContainsKey("haircolor") && recordId["haircolor"] > 0)
            {
                colorIdx = recordId["haircolor"];
            }
            ShowHair(recordId["hairstyle"], colorIdx);
        }
        else
        {
            // Without a positive hairstyle, style 1 in color 1 is shown.
            ShowHair(1, 1);
        }
      
        // Jacket and coat are applied only for positive ids; otherwise their slots keep whatever
        // they already show.
        if (recordId.ContainsKey("jacket") && recordId["jacket"] > 0)
        {
            ChangeJacket(recordId["jacket"]);
        }

        if (recordId.ContainsKey("coat") && recordId["coat"] > 0)
        {
            ChangeCoat(recordId["coat"]);
        }

        // Pant falls back to id 3, and ChangePant records it, so the default ends up stored in
        // recordId.
        if (recordId.ContainsKey("pant") && recordId["pant"] > 0)
        {
            ChangePant(recordId["pant"]);
        }
        else
        {
            ChangePant(3);
        }

        // Shoe and bracelet are applied whenever their key exists, including ids of 0 or below.
        if (recordId.ContainsKey("shoe"))
        {
            ChangeShoes(recordId["shoe"]);
        }
        if (recordId.ContainsKey("bracelet"))
        {
            ChangeBracelet(recordId["bracelet"]);
        }
    }
  
    void ChangeJacket(int idx)
    {
        // The id is recorded before any texture loads, so the choice persists even if a load
        // returns nothing.
        recordId["jacket"] = idx;
        // Five textures, one per top slot (top_0, top_l_1, top_l_2, top_r_1, top_r_2), each loaded
        // by its own coroutine; id 4 loads "dressup/top/top_0/4.png", "dressup/top/top_l_1/4.png"
        // and so on.
        string path = string.Format("dressup/top/top_0/{0}.png", idx);
        StartCoroutine(LoadTexture(path, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图 
            }
            // Each callback replaces only its own slot, independent of the other four loads.
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_top_0", "g_top_0", armature.armature.GetSlot("g_top_0"), tx);
        }));

        string path1 = string.Format("dressup/top/top_l_1/{0}.png", idx);
        StartCoroutine(LoadTexture(path1, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_top_l_1", "g_top_l_1", armature.armature.GetSlot("g_top_l_1"), tx);
        }));

        string path2 = string.Format("dressup/top/top_l_2/{0}.png", idx);
        StartCoroutine(LoadTexture(path2, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_top_l_2", "g_top_l_2", armature.armature.GetSlot("g_top_l_2"), tx);
        }));

        string path3 = string.Format("dressup/top/top_r_1/{0}.png", idx);
        StartCoroutine(LoadTexture(path3, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_top_r_1", "g_top_r_1", armature.armature.GetSlot("g_top_r_1"), tx);
        }));

        string path4 = string.Format("dressup/top/top_r_2/{0}.png", idx);
        StartCoroutine(LoadTexture(path4, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_top_r_2", "g_top_r_2", armature.armature.GetSlot("g_top_r_2"), tx);
        }));
    }

    void ChangePant(int idx)
    {
        recordId["pant"] = idx;
        // Both a k and a d texture are tried for every id, into g_kuzi and g_dress, and whichever
        // is missing gets the transparent texture; id 3 loads "dressup/bottom/k/k3.png" and
        // "dressup/bottom/d/d3.png".
        string path = string.Format("dressup/bottom/k/k{0}.png", idx);
        StartCoroutine(LoadTexture(path, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_kuzi", "g_kuzi", armature.armature.GetSlot("g_kuzi"), tx);
        }));

        string path2 = string.Format("dressup/bottom/d/d{0}.png", idx);
        StartCoroutine(LoadTexture(path2, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_dress", "g_dress", armature.armature.GetSlot("g_dress"), tx);
        }));
    }
    void ChangeCoat(int idx)
    {
        recordId["coat"] = idx;
        // Same five-slot pattern as the jacket, under dressup/coat.
        string path = string.Format("dressup/coat/coat_0/{0}.png", idx);
        StartCoroutine(LoadTexture(path, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_coat_0", "g_coat_0", armature.armature.GetSlot("g_coat_0"), tx);
        }));

        string path1 = string.Format("dressup/coat/coat_l_1/{0}.png", idx);
        StartCoroutine(LoadTexture(path1, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_coat_l_1", "g_coat_l_1", armature.armature.GetSlot("g_coat_l_1"), tx);
        }));

        string path2 = string.Format("dressup/coat/coat_l_2/{0}.png", idx);
        StartCoroutine(LoadTexture(path2, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_coat_l_2", "g_coat_l_2", armature.armature.GetSlot("g_coat_l_2"), tx);
        }));

        string path3 = string.Format("dressup/coat/coat_r_1/{0}.png", idx);
        StartCoroutine(LoadTexture(path3, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_coat_r_1", "g_coat_r_1", armature.armature.GetSlot("g_coat_r_1"), tx);
        }));

        string path4 = string.Format("dressup/coat/coat_r_2/{0}.png", idx);
        StartCoroutine(LoadTexture(path4, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_coat_r_2", "g_coat_r_2", armature.armature.GetSlot("g_coat_r_2"), tx);
        }));
    }
    void ChangeShoes(int idx)
    {
        recordId["shoe"] = idx;
        // Left and right shoes use separate textures that share the id.
        string path = string.Format("dressup/shoes/shoes_l/{0}.png", idx);
        StartCoroutine(LoadTexture(path, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_shoes_l", "g_shoes_l", armature.armature.GetSlot("g_shoes_l"), tx);
        }));

        string path2 = string.Format("dressup/shoes/shoes_r/{0}.png", idx);
        StartCoroutine(LoadTexture(path2, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_shoes_r", "g_shoes_r", armature.armature.GetSlot("g_shoes_r"), tx);
        }));
    }
    void ChangeBracelet(int idx)
    {
        recordId["bracelet"] = idx;
        // Two textures, under bracelet1 and bracelet2, share the id and fill two slots.
        string path = string.Format("dressup/bracelet/bracelet1/{0}.png", idx);
        StartCoroutine(LoadTexture(path, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_bracelet1", "g_bracelet1", armature.armature.GetSlot("g_bracelet1"), tx);
        }));
        string path2 = string.Format("dressup/bracelet/bracelet2/{0}.png", idx);
        StartCoroutine(LoadTexture(path2, (tx) =>
        {
            if (tx == null)
            {
                tx = transparentSprite.texture;//替换透明贴图
            }
            UnityFactory.factory.ReplaceSlotDisplay(dragonBoneName, "armatureName", "g_bracelet2", "g_bracelet2", armature.armature.GetSlot("g_bracelet2"), tx);
        }));
    }
}
