/*
 * Static helper that checks an email address against a regular expression.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class CommonTools : MonoBehaviour {
	//格式检查 @前以字母开头 @后检查域名
	public static bool CheckEmailFormat(string value)
	{
		Regex regex = new Regex("^([a-z]|[A-Z])([a-z]|[A-Z]|\\d|_|-|\\+|\\.)*@([a-z]|[A-Z]|\\d|_)+\\.([a-z]|[A-Z]|\\d|_|-|\\.)+$");
		return regex.IsMatch(value);
	}
}
