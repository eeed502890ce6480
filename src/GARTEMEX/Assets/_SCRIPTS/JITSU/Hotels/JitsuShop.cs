/*
 * Runs an in-world equipment shop for a Jitsugyoka fighter. It shows a scrolling window of
 * max_showing rows cloned from a prefab, and the window follows the cursor that MoveCursor moves.
 * Each Update prints cash and share value from the stock market. When the window scrolls or an
 * action sets REFRESH, it relabels the rows. The A button equips, unequips or buys the selected
 * item, and Y sells all shares. Equip keeps the parent's equipment list to at most one key per
 * category tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class JitsuShop : MonoBehaviour
{
    [System.Serializable]
    public class Item
    {
        public string name;
        public string key;
        public float price;
        [HideInInspector]
        public bool unlocked;
    }

    public List<Item> items;

    /// <summary>
    /// Vertical spacing between rows in local units; it is also the offset a row starts from when
    /// the list scrolls.
    /// </summary>
    float itemdisp = 0.44f;
    List<JitsuShopItem> showing_items = new List<JitsuShopItem>();
    int max_showing = 5;
    /// <summary>
    /// Starts at -1 so the first visible Update sees a changed offset and fills in the rows.
    /// </summary>
    int prev_offset = -1;

    public TextMesh cashDisplay;

    public JitsuShopItem prefab;

    public JitsuStockMarket market;

    [HideInInspector]
    public int selected;
    int offset;

    /// <summary>
    /// Category tags matched as substrings of item keys; Equip uses them to replace an item of the
    /// same category.
    /// </summary>
    string[] types = { "GUN", "BMB", "MNV", "SPC" };

    Jitsugyoka parent;

    /// <summary>
    /// Rows are cloned under the prefab's parent at the prefab's position, and the prefab itself is
    /// hidden and kept only as the position anchor.
    /// </summary>
    private void Awake()
    {
        parent = transform.parent.GetComponent<Jitsugyoka>();
        prefab.gameObject.SetActive(false);

        for (int i = 0; i < max_showing; i++)
        {
            JitsuShopItem newitem = Instantiate(prefab.gameObject).GetComponent<JitsuShopItem>();
            newitem.transform.parent = prefab.transform.parent;
            newitem.transform.localPosition = prefab.transform.localPosition;
            showing_items.Add(newitem);
            newitem.gameObject.SetActive(true);
        }
    }

    bool REFRESH;
    void Start()
    {

    }

    private void Update()
    {
        cashDisplay.text = market.Cash().ToString("F2") + " / <color=#7dff4e>" + market.SharesValue().ToString("F2") + "</color>";
        // While the shop is scaled below 0.3 on x, only the cash line updates; no rows change and
        // input is ignored.
        if (transform.localScale.x < 0.3f) return;

        if(prev_offset != offset || REFRESH)
        {
            REFRESH = false;
            float xadd = itemdisp;
            // Rows are shifted one spacing in the scroll direction and then slide back through the
            // Lerp below. For example, going from offset 2 to 3 places row i at 0.44*i + 0.44,
            // easing to 0.44*i.
            if (offset < prev_offset) xadd = -xadd;
            if (offset == prev_offset) xadd = 0;
            
            prev_offset = offset;
            for (int i = 0; i < showing_items.Count; i++)
            {
                JitsuShopItem si = showing_items[i];
                si.transform.localPosition = prefab.transform.localPosition + new Vector3(0, itemdisp * i + xadd, 0);

                si.name.text = items[i + offset].name;
                // The label shows EQUIPPED if the key is in the parent's equipment, which also
                // marks the item unlocked, PURCHSD if bought but not worn, and otherwise the
                // price.
                if (items[i + offset].unlocked || parent.equipment.Contains(items[i + offset].key))
                {
                    if(parent.equipment.Contains(items[i + offset].key))
                    {
                        items[i + offset].unlocked = true;
                        si.price.text = "EQUIPPED";
                    }
                    else
                    {
                        si.price.text = "PURCHSD";
                    }
                }
                else
                {
                    si.price.text = items[i + offset].price.ToString("F2");
                }
                si.equipped = parent.equipment.Contains(items[i + offset].key);
                si.selected = (selected == i + offset);
            }
        }

        for(int i = 0; i < showing_items.Count; i++)
        {
            JitsuShopItem si = showing_items[i];
            si.transform.localPosition = Vector3.Lerp(si.transform.localPosition, prefab.transform.localPosition + new Vector3(0, itemdisp * i, 0), Time.deltaTime * 16);
            si.selected = (selected == i + offset);
        }
        Item choice_item = items[selected];
        bool already_equipped = parent.equipment.Contains(choice_item.key);
        // Pressing A on an equipped item removes it. An owned item gets equipped. An unowned item
        // is bought only if funds cover the price, then equipped. REFRESH redraws the labels next
        // frame.
        if (Controls.ButtonDown("A", parent.GetComponent<Fighter>().player))
        {
            REFRESH = true;
            if (already_equipped)
            {
                parent.equipment.Remove(choice_item.key);
            }
            else if(choice_item.unlocked)
            {
                parent.DisplayTitle("Equipped!");
                Equip(choice_item);
            }
            else if (market.HasFunds(choice_item.price))
            {
                market.SpendFunds(choice_item.price);
                choice_item.unlocked = true;
                parent.DoTransformEffect();
                parent.DisplayTitle("Equipment Purchased!");
                parent.PlayVoice("letsgo");
                FTools.PlaySound("buy_big", 0.4f);
                FTools.PlaySound("mech transform " + UnityEngine.Random.Range(0, 3), 0.7f).priority = 150;
                Equip(choice_item);
            }
        }

        if(Controls.ButtonDown("Y", parent.GetComponent<Fighter>().player))
        {
            market.SellAllShares();
        }
    }

    /// <summary>
    /// For every category tag in the new key, each equipped key with that tag is removed, and j--
    /// keeps the loop from skipping the element that shifts into the removed slot. So equipping a
    /// "GUN" key replaces any equipped "GUN" key.
    /// </summary>
    void Equip(Item item)
    {
        if (parent.equipment.Contains(item.key)) return;
        for(int i = 0; i < types.Length; i++)
        {
            string type = types[i];
            if(item.key.Contains(type))
            {
                for(int j = 0; j < parent.equipment.Count; j++)
                {
                    if (parent.equipment[j].Contains(type))
                    {
                        parent.equipment.RemoveAt(j);
                        j--;
                    }
                }
            }
        }
        FTools.PlaySound("equip", 0.4f);
        parent.equipment.Add(item.key);
        parent.RefreshEquipment();
    }

    /// <summary>
    /// "up" increases the index. The selection is clamped to the list, and offset moves just enough
    /// to keep it visible: with 5 rows and offset 0, selecting 5 sets offset to 1.
    /// </summary>
    public void MoveCursor(bool up)
    {
        if (up)
        {
            selected++;
        }
        else
        {
            selected--;
        }
        selected = Mathf.Clamp(selected, 0, items.Count - 1);

        if(selected < offset)
        {
            offset = selected;
        }
        else if(selected >= offset + max_showing)
        {
            offset = selected - max_showing + 1;
        }
    }
}
