@rem URL reservation of the port of OkuLink's web service, run by the installer.
@rem SettingTool rewrites the port number below when the port is changed, and saves this file with a byte order mark.
@netsh http add urlacl url=http://*:8081/ user=everyone
