/*
 * Empty class with no members, so it provides nothing to call.
 */
using UnityEngine;







public class GoogleAnalyticsiOSV3

{

}
