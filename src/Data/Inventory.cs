/*
 * Keeps item stacks keyed by item id, so each id holds at most one ItemSlot. Slots are loaded with
 * Initialize and merged with AddItem. They are read back with GetItems, GetItemSlot and GetString,
 * and tested against an ItemRequirement with CheckRequirement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data{
    public class Inventory{
        /// <summary>
        /// The enumeration order of this dictionary sets the order in which GetItems and GetString
        /// report slots.
        /// </summary>
        Dictionary<int, ItemSlot> inventory = new Dictionary<int, ItemSlot>();

        /// <summary>
        /// Adds to whatever is already held. A repeated id, in the array or already present, makes
        /// Dictionary.Add throw ArgumentException instead of merging the counts as AddItem does.
        /// </summary>
        public void Initialize(ItemSlot[] items){
            for(int i = 0; i < items.Length; i++){
                inventory.Add(items[i].item.id, items[i]);
            }
        }

        public ItemSlot[] GetItems(){
            List<ItemSlot> items = new List<ItemSlot>();

            foreach(KeyValuePair<int, ItemSlot> element in inventory){
                items.Add(element.Value);
            }

            return items.ToArray();
        }

        public ItemSlot GetItemSlot(int id){
            // An id that is not held throws KeyNotFoundException.
            return inventory[id];
        }

        public void AddItem(ItemSlot itemSlot){
            Debug.Log("Adding item: " + itemSlot.item.itemName + " " + itemSlot.howMany);
            ItemSlot slot;
            // An existing id has its count raised by the incoming howMany and the slot written
            // back, so adding 3 to a held 2 leaves 5. A new id stores the incoming slot.
            if(inventory.TryGetValue(itemSlot.item.id, out slot)){
                slot.howMany += itemSlot.howMany;
                inventory[itemSlot.item.id] = slot;
            }else{
                inventory.Add(itemSlot.item.id, itemSlot);
            }
        }
        
        public string GetString(){
            string text = string.Empty;
            foreach(var element in inventory){
                text += "Item: " + element.Value.item.itemName + " How many: " + element.Value.howMany +" ID: " + element.Key + "\n";
            }
            return text;
        }

        //Check if player has requirement
        public bool CheckRequirement(ItemRequirement req){
            // Starts true, so a requirement with no items passes. The first item that is missing
            // or held below its count sets false and stops the loop. Holding 4 against a need of 4
            // passes.
            bool canProceed = true;
            ItemSlot slot;
            //Go through every required item
            for(int i = 0; i < req.reqItems.Length; i++){
                //player has inventory.
                if(inventory.TryGetValue(req.reqItems[i].item.id, out slot)){
                    //Check howMany
                    if(slot.howMany < req.reqItems[i].howMany){
                        canProceed = false;
                        break;
                    }
                }else{
                    canProceed = false;
                    break;
                }
            }
            return canProceed;
        }
    }
}
