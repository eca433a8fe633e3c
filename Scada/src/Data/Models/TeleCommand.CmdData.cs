using System.Text;

namespace Scada.Data.Models;

/// <summary>
/// Represents a telecontrol command: conversion of the command data.
/// </summary>
public partial class TeleCommand
{
    /// <summary>
    /// Converts the string to command data encoded in UTF-8.
    /// </summary>
    public static byte[] StringToCmdData(string s)
    {
        return Encoding.UTF8.GetBytes(s ?? "");
    }

    /// <summary>
    /// Gets the command arguments from the command data, which holds lines like "key=value".
    /// </summary>
    public IDictionary<string, string> GetCmdDataArgs()
    {
        Dictionary<string, string> args = [];

        if (CmdData != null)
        {
            foreach (string line in Encoding.UTF8.GetString(CmdData).Split('\n'))
            {
                int equalsIdx = line.IndexOf('=');

                if (equalsIdx > 0)
                    args[line[..equalsIdx].Trim()] = line[(equalsIdx + 1)..].Trim();
            }
        }

        return args;
    }
}
