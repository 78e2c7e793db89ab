 /*
  * Defines three chat states with fixed integer values 0, 1 and 2.
  */
 using UnityEngine;

 public enum ChatState
 {
	change=0,
	loadold=1,
	loadnew=2,
 }
