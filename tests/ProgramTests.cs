/*
 * Seeds a throwaway registry with three ComponentId values under one class key, runs the Program
 * assembly's entry point with console output captured, and checks which keys it reports and
 * rewrites. It then reruns a copy of the program as the user nobody and expects the failed write
 * to appear on standard error.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void WritesBackOnlyTheComponentIdInTheWrongCase()
    {
        string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(registry);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        string path = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002BE10318}";
        // Index i becomes subkey 000i: the first two IDs differ only in case, and the third
        // matches neither, so it must stay unmentioned and unchanged.
        string[] ids = { "NT_NVCA", "nt_nvca", "other" };
        using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(path))
            for (int i = 0; i < ids.Length; i++)
                using (RegistryKey sk = rk.CreateSubKey("000" + i))
                    sk.SetValue("ComponentId", ids[i]);

        var output = new StringWriter();
        Console.SetOut(output);
        Assembly program = Assembly.Load("Program");
        // The single string[] parameter is wrapped in an object[] for Invoke.
        program.EntryPoint.Invoke(null, new object[] { new string[0] });

        string text = output.ToString(), nl = Environment.NewLine;
        Assert.Contains(path + @"\0000" + nl + "ComponentId = NT_NVCA <> nt_nvca, modify it" + nl, text);
        Assert.Contains(path + @"\0001" + nl + "ComponentId = nt_nvca = nt_nvca, no need to modify" + nl, text);
        Assert.DoesNotContain("0002", text);
        using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path))
        {
            Assert.Equal("nt_nvca", rk.OpenSubKey("0000").GetValue("ComponentId"));
            Assert.Equal("other", rk.OpenSubKey("0002").GetValue("ComponentId"));
        }

        // Run as the user nobody, who may read the registry files but not write them: the failed
        // write back is reported.
        using (RegistryKey sk = Registry.LocalMachine.CreateSubKey(path + @"\0000"))
            sk.SetValue("ComponentId", "NT_NVCA");
        // Key 0000 was reset to uppercase above, so the second run has a write to attempt.
        string exe = Path.Combine(registry, "Program.exe");
        File.Copy(program.Location, exe);
        var start = new ProcessStartInfo("runuser", "-u nobody -- mono " + exe)
            { UseShellExecute = false, RedirectStandardError = true };
        using (Process run = Process.Start(start))
            Assert.Contains(path + @"\0000: ", run.StandardError.ReadToEnd());
    }
}
