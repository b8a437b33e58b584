/*
 * Declares an empty UIController subclass with no behavior of its own.
 */
using UnityEngine;
using NGUIForv2;


public class UIMyStatus : UIController
{

}
