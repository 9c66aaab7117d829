// plug-in stand-ins
