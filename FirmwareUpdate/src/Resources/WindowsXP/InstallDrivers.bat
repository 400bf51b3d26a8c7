@echo off
rem Installs the Atmel USB DFU driver (Windows 2000/XP). The updater fills in the folder.
rundll32.exe setupapi.dll,InstallHinfSection DefaultInstall 128 %PATH%\atmel_usb_dfu.inf
if errorlevel 1 (
    echo Installation of INF atmel_usb_dfu.inf failed.
    exit /b 1
)
echo Installation of INF atmel_usb_dfu.inf completed.
