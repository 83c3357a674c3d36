using System;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.playerData
{
    public class Collection
    {
        public class CollectionItem
        {
            public InventoryItemType ItemType;
            public int ItemCount;

            public CollectionItem(ISFSObject data)
            {
                ItemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("itemType"));
                ItemCount = data.GetInt("count");
            }
        }

        public int Id;
        public string CollectionName;
        public CollectionItem ResultItem;
        public CollectionItem[] RequiredItems;
        // -1: no limit of result items.
        public int MaxReusltItems;

        public Collection(ISFSObject data)
        {
            Id = data.GetInt("id");
            CollectionName = data.GetUtfString("name");
            ResultItem = new CollectionItem(data.GetSFSObject("resultItem"));
            MaxReusltItems = data.GetInt("maxResultItems");

            ISFSArray required = data.GetSFSArray("requiredItems");
            RequiredItems = new CollectionItem[required.Count];
            for (int i = 0; i < required.Count; i++)
            {
                RequiredItems[i] = new CollectionItem(required.GetSFSObject(i));
            }
        }
    }
}
