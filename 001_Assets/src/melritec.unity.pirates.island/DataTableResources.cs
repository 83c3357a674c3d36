using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.island
{
    public static class DataTableResources
    {
        private static Dictionary<int, ResourceTypes> m_Resources = new Dictionary<int, ResourceTypes>();

        public static void SetData(ISFSArray data)
        {
            m_Resources.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                ISFSObject row = data.GetSFSObject(i);
                m_Resources[row.GetInt("id")] = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), row.GetUtfString("resourceType"));
            }
        }

        public static ResourceTypes GetResourceTypeByID(int id)
        {
            ResourceTypes type;
            return m_Resources.TryGetValue(id, out type) ? type : ResourceTypes.None;
        }
    }
}
