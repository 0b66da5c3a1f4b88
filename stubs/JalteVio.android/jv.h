// Stand-in for the game's native content library (not the original): shared state of core.cpp and media.cpp.
#pragma once
#include <nlohmann/json.hpp>
#include <deque>
#include <map>
#include <memory>
#include <set>
#include <string>
#include <vector>

#define API extern "C" __attribute__((visibility("default")))

using json = nlohmann::json;

namespace jv {

typedef void (*LogFn)(const char*);
typedef void (*TextureFn)(void* obj, void* texture, int w, int h);
typedef void (*ActionFn)();
typedef void (*InAppFn)(const char* inapp, int state, const char* message);

enum { SysTemporary = -5, SysStorage = -7 };
enum { TypePack = 1, TypeDaily = 5 };

struct Picture { int id = 0, pack = 0, type = TypePack; std::string file, preview, identity; };
struct Pack { int id = 0; std::string name, icon; int total = 0, done = 0; bool failed = false, active = false, isNew = false; };
struct Piece { int group, xg, yg; double x, y; int rot, flags; };
struct Save {
    int id = 0, pic = 0, rot = 0, shape = 0, size = 0, cp = 0, cb = 0; long seq = 0; double time = 0;
    bool active = false; std::vector<Piece> pieces;
};
struct Completion { std::string identity; int pic = 0, size = 0, rot = 0; double time = 0; };

// Everything that persists, loaded from the files under JALTEVIO_DATA.
struct State {
    std::string data, server;   // absolute folders
    json settings = json::object();
    std::map<int, Pack> packs;
    std::map<int, Picture> pictures;
    std::map<int, Save> saves;
    std::vector<Completion> completions;
    int nextPicture = 1, nextSave = 1; long seq = 0; double inGameTime = 0;
    std::set<int> newsViewed, newsReaded;
    std::set<std::string> achievements, purchased;
    std::string locale = "default", identifier;
};

struct Callbacks {
    LogFn log = nullptr; TextureFn texture = nullptr; ActionFn memoryWarning = nullptr, adsRemoved = nullptr,
        packListChanged = nullptr; InAppFn inApp = nullptr;
};

State& S();                       // loads the state on first use after (re)initialisation
Callbacks& CB();
void saveLibrary();               // library.json: packs, pictures, saves, completions
void saveProfile();               // profile.json: news, achievements, purchases, locale, identifier
void log(const std::string& msg);
void report(const std::string& line);   // appends a line to <data>/reports.log
void packListChanged();           // queued, delivered from upjUpdate
char* dup(const std::string& s);  // malloc'd copy, freed by the caller
std::string urlPath(const std::string& url);   // a url or server path -> file under the server folder
std::string fileKey(const std::string& rel);   // a path under the data folder -> absolute key
bool readJson(const std::string& path, json& out);
void writeJson(const std::string& path, const json& j);
void installBuiltinPacks();
void mediaUpdate();               // downloads and texture deliveries, called by upjUpdate
void mediaReset();                // drops queued texture loads (deinitialize)

} // namespace jv
