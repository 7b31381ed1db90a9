' Uninstall script of the custom installer, run by okulink_Register.Register.Uninstall.
' It removes the inbound firewall rules that the installer added for the programs of this
' install tree. Argument 1: wait for each command to finish.
Option Explicit

Dim fso, shell, appDir, wait, exe
Set fso = CreateObject("Scripting.FileSystemObject")
Set shell = CreateObject("WScript.Shell")

' This script lies in <install dir>\Garronia\bat.
appDir = fso.GetParentFolderName(fso.GetParentFolderName(WScript.ScriptFullName))
wait = False
If WScript.Arguments.Count > 0 Then wait = (WScript.Arguments(0) = "1")

For Each exe In Array("GarroniaPortal_teacher\GarroniaPortal.exe", "GarroniaPortal_child\GarroniaPortal.exe", _
        "DaldeZa\DaldeZa.exe", "OkuLink\OkuLink.exe", "OkuLink\middle\jre1.7.0_76\bin\java.exe")
    shell.Run "netsh advfirewall firewall delete rule name=all dir=in program=""" & appDir & "\" & exe & """", 0, wait
Next
