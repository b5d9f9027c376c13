# Builds the wizard, its stand-ins (stubs/) and the tests into bin/; runs the tests; starts the wizard.
LIBS = shell32 mscoree user32 kernel32 advapi32
# The shell32 stand-in's common documents folder (the wizard's configuration folder lies inside).
COMMON_DOCUMENTS_DIR ?= $(HOME)/CommonDocuments
# The wizard starts in this folder: its default installation folder (named in UpdateDirectoryPageUC) lies inside.
RUN_DIR ?= $(CURDIR)
export COMMON_DOCUMENTS_DIR
# Maps the designer files' Windows font to one of the same width (stubs/fonts.conf).
export FONTCONFIG_FILE = $(CURDIR)/stubs/fonts.conf
export PATH := $(CURDIR)/bin:$(PATH)
XVFB = $(if $(DISPLAY),,xvfb-run -a -s "-screen 0 1024x768x24")

all: $(LIBS:%=bin/lib%.so) bin/regedt32.exe bin/ngen.exe bin/UpdatePackage.exe.config
	xbuild /nologo /verbosity:quiet tests/UpdatePackage.Tests.csproj

bin/lib%.so: stubs/%.c
	mkdir -p bin && gcc -shared -fPIC -Wall -o $@ $<

bin/%.exe: stubs/%.cs
	mkdir -p bin && mcs -nologo -out:$@ $<

bin/UpdatePackage.exe.config: stubs/UpdatePackage.exe.config
	mkdir -p bin && cp $< $@

test: all
	cd bin && $(XVFB) nunit-console -noshadow -nologo UpdatePackage.Tests.dll

run: all
	cd "$(RUN_DIR)" && $(XVFB) mono "$(CURDIR)/bin/UpdatePackage.exe"

.PHONY: all test run
