using System.Collections.Generic;

namespace telroVex.Utility
{
    /// <summary>
    /// CGの形状とゾーンの一覧
    /// </summary>
    public class Zones : List<Zone>
    {
        /// <summary>
        /// ゾーンを構成する形状
        /// </summary>
        public Geometrys Geoms = new Geometrys();
    }

    /// <summary>
    /// ゾーン: OR で結ばれた ZoneFine の一覧
    /// </summary>
    public class Zone : List<ZoneFine>
    {
        /// <summary>
        /// ゾーン名
        /// </summary>
        public string Name;
        /// <summary>
        /// 物質番号
        /// </summary>
        public int Material;

        public Zone(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// 符号付きの形状番号の一覧 (負は除外する形状)
    /// </summary>
    public class ZoneFine : List<int>
    {
        public ZoneFine()
        {
        }

        public ZoneFine(int n)
        {
            Add(n);
        }
    }
}
