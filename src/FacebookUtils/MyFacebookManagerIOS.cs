/*
 * Empty MonoBehaviour with no members; attaching it adds no behaviour.
 */
using SellaRo.Assets.Scripts.Client.UI;
using Facebook.Unity;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.FacebookUtils
{
    public class MyFacebookManagerIOS : MonoBehaviour
    {
       
    }
}
