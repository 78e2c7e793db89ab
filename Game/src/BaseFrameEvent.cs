/*
 * Serializable record naming a target GameObject, component and method by string; ToString joins
 * the three with dots, e.g. "BaseFrameEvent Menu.Button.Click".
 */
using UnityEngine;
using System;

using LitJson;

[Serializable]
public class BaseFrameEvent {
	public string gameObjectName;
	public string componentName;
	public string methodName;

	public BaseFrameEvent(string goName, string cpName, string funcName) {
		gameObjectName = goName;
		componentName = cpName;
		methodName = funcName;
	}

	public override string ToString() {
		return string.Format("BaseFrameEvent {0}.{1}.{2}", gameObjectName, componentName, methodName);
	}
}
