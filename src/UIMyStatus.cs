using UnityEngine;
using NGUIForv2;
using Defines;
using SharedCommand;


/// <summary>
/// Status panel with no members of its own; everything comes from UIController.
/// </summary>
public class UIMyStatus : UIController
{

}
