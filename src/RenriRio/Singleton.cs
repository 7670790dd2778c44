/*
 * Gives lazy access to the one T in the scene: Instance looks it up with FindObjectOfType while
 * the cache is null or destroyed, then keeps it.
 */
using UnityEngine;

namespace RenriRio
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }
    }
}
