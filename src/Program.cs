/*
 * Scans every subkey of one fixed HKLM class key and finds those whose ComponentId value equals a
 * target string when case is ignored. Where the stored casing differs, it rewrites the value in
 * the exact target casing. Matches go to standard output. Failures go to standard error, one
 * subkey at a time, so the scan carries on past them.
 */
using System;
using Microsoft.Win32;

namespace CheckAvayaVPNAdpater
{
    class Program
    {
        static void Main(string[] args)
        {
            string path = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}";


            string key = @"ComponentId";

            string value = @"nt_nvca";

            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path))
            {
                // Each subkey has its own try block, so one subkey that throws does not stop the
                // others.
                foreach (string s in rk.GetSubKeyNames())
                {
                    try
                    {
                        // Opened writable so SetValue can work; a subkey that denies write access
                        // throws, and the catch below reports it and moves on.
                        using (var sk = rk.OpenSubKey(s, true))
                        {
                            foreach (string skValueName in sk.GetValueNames())
                            {
                                // Registry value names are case-insensitive, so SetValue with key
                                // overwrites this same value even if its stored name has different
                                // casing.
                                if (skValueName.Equals(key, StringComparison.OrdinalIgnoreCase))
                                {
                                    string actual = sk.GetValue(skValueName, "").ToString();
                                    if (actual.Equals(value, StringComparison.OrdinalIgnoreCase))
                                    {
                                        Console.WriteLine("Find " + path + @"\" + s);

                                        // The case-insensitive check picks the entry and this
                                        // ordinal check decides whether to write; for example
                                        // "NT_NVCA" passes the first, fails this one, and is
                                        // rewritten as "nt_nvca".
                                        if (actual.Equals(value, StringComparison.Ordinal))
                                        {
                                            Console.WriteLine($"{key} = {actual} = {value}, no need to modify");
                                        }
                                        else
                                        {
                                            Console.WriteLine($"{key} = {actual} <> {value}, modify it");
                                            sk.SetValue(key, value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The message includes the full subkey path so the failing entry can be
                        // found.
                        Console.Error.WriteLine(path + @"\" + s + ": " + e.Message);
                    }
                }
            }
        }
    }
}
