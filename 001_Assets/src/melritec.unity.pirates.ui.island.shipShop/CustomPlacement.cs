/*
 * Lists placement kinds, implicitly numbered from zero in declaration order.
 */
namespace melritec.unity.pirates.ui.island.shipShop {

    public enum CustomPlacement {
        Scout,
        Light,
        Heavy,
        Support,
        Assault,
        Artillery,
        Shark,
        BlackPearl,
        Dragon,
        Vampire,
        Berserk,
        /// <summary>
        /// Max is 11, one past Berserk.
        /// </summary>
        Max
    }
}
