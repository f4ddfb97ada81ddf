/*
 * Ad network with no overrides, so it never reports ready or shown.
 */
using UnityEngine;
using Belnoren;

namespace Belnoren
{
    public class Publi_Test : PubliNetwork
    {
        public static Publi_Test instance;
    }
}
