@rem Compiles OkuLink.exe into native images, run by the installer.
@"%WINDIR%\Microsoft.NET\Framework\v4.0.30319\ngen.exe" install "%~dp0OkuLink.exe"
@if exist "%WINDIR%\Microsoft.NET\Framework64\v4.0.30319\ngen.exe" "%WINDIR%\Microsoft.NET\Framework64\v4.0.30319\ngen.exe" install "%~dp0OkuLink.exe"
