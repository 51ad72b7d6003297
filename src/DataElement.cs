/*
 * Groups DataKanojo objects under one named, indexed element. AddKanojo keeps the list free of
 * duplicates and RemoveKanojo drops one entry.
 */
using System;
using System.Collections.Generic;

namespace BaKaAlbum
{
    [Serializable()]
    public class DataElement
    {
        public string               m_sName         = "";
        public int                  m_nIndex        = 0;
        public List<DataKanojo>     m_arKanojos     = new List<DataKanojo>();

        public void AddKanojo(DataKanojo rKanojo)
        {
            bool bExist     = false;
            for (int nIdx = 0; nIdx < m_arKanojos.Count; nIdx++) {
                // == on these class instances compares references, so two distinct objects with
                // equal fields are both added.
                if (m_arKanojos[nIdx] == rKanojo) {
                    bExist  = true;
                    break;
                }
            }
            if (!bExist) {
                m_arKanojos.Add(rKanojo);
            }
        }
        public void RemoveKanojo(DataKanojo rKanojo)
        {
            for (int nIdx = 0; nIdx < m_arKanojos.Count; nIdx++) {
                if (m_arKanojos[nIdx] == rKanojo) {
                    // Only the first match is removed, and break ends the loop before the shifted
                    // list is read further.
                    m_arKanojos.RemoveAt(nIdx);
                    break;
                }
            }
        }
    }
}
