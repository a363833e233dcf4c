/*
 * Wraps a subscribe call as a ServerRequest. The constructor stores the URL, body, headers and
 * address, and Run starts a WWW post with them. HandleError reports whether the reply body parses
 * as a ChimpMailResult.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ChimpMailResult
{
	public string status;

	public int code;

	public string name;

	public string error;
}

public class ChimpMailRequest : ServerRequest
{
	public ChimpMailRequest(string url, byte[] data, string mail, Dictionary<string, string> headers)
	{
		m_Url = url;
		m_Data = data;
		m_Email = mail;
		Tries = 3;
		RetryWait = 5;

		m_Headers = headers;
	}

	public override bool HandleError()
	{
		try
		{
			// The parsed value is discarded: only whether parsing throws decides the result, so an
			// unreadable or non-JSON body returns false.
			JsonUtility.FromJson<ChimpMailResult>(Encoding.UTF8.GetString(Www.bytes));
			return true;
		}
		catch (Exception)
		{
		}
		return false;
	}

	public override bool Run()
	{
		Www = new WWW(m_Url, m_Data, m_Headers);
		return true;
	}


	public string GetMail()
	{
		return m_Email;
	}


	public override string ToString()
	{
		return "subscribe " + m_Email;
	}

	protected string m_Url;
	
	protected byte[] m_Data;
	
	protected string m_Email;

	protected Dictionary<string, string> m_Headers;
}
