# Builds the DICE daemon with Mono's mcs into build/
MCS = mcs
PKGS = -pkg:db4o -pkg:dbus-sharp-2.0 -pkg:dbus-sharp-glib-2.0
REFS = -r:System.Web -r:System.Web.Services -r:System.Xml
SOURCES := $(shell find src stubs -name '*.cs' ! -path 'stubs/server/*' 2>/dev/null)
SERVER_SOURCES := $(shell find stubs/server -name '*.cs' 2>/dev/null)
TEST_SOURCES := $(shell find tests -name '*.cs' 2>/dev/null)

all: build/dice.exe build/dice-server.exe

build/dice.exe: $(SOURCES)
	mkdir -p build
	$(MCS) -nowarn:0168,0169,0219,0414,0649,0618,0162,0105,0109,0252,0659,0660,0661 -debug -target:exe -out:$@ $(PKGS) $(REFS) $(SOURCES)

build/dice-server.exe: $(SERVER_SOURCES) build/dice.exe
	$(MCS) -debug -target:exe -out:$@ -r:build/dice.exe $(REFS) $(SERVER_SOURCES)

build/dice-tests.dll: $(TEST_SOURCES) build/dice.exe build/dice-server.exe
	$(MCS) -debug -target:library -out:$@ -r:build/dice.exe $(PKGS) -pkg:nunit $(REFS) $(TEST_SOURCES)

check: build/dice-tests.dll
	./tests/run.sh

clean:
	rm -rf build

.PHONY: all check clean
