@echo off
rem Installs the Atmel USB DFU driver (Windows Vista/7 and later). The updater fills in the folder.
pnputil -i -a "%PATH%\atmel_usb_dfu.inf"
if errorlevel 1 (
    echo Installation of INF atmel_usb_dfu.inf failed.
    exit /b 1
)
echo Installation of INF atmel_usb_dfu.inf completed.
